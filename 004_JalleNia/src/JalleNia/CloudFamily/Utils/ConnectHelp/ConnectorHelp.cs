// Stands in for ConnectorHelp, which the decompiled code calls (DuctConnectHelp.DuctEquipment) but does not hold:
// only the test whether an equipment connector and a duct end can be joined.
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public static class ConnectorHelp
    {
        /// <summary>Both ends exist, the duct end is free, and both carry the same kind of flow.</summary>
        public static bool IsCanConnectorElement(Connector connector, Connector other)
        {
            return connector != null && other != null && !other.IsConnected && connector.Domain == other.Domain;
        }
    }
}
