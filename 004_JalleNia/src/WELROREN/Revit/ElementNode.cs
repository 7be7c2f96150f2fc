/*
 * Wraps one Revit MEP element as a node in a chain of connected elements: its kind is classified
 * from its class and category, and its connectors are split into one inlet, one outlet slot and a
 * list of branch connectors. Both constructors set the inlet and then call SetElementNode, which
 * counts the qualifying connectors first because CheckValidConnector picks its rules from that
 * count. Only End, Curve and Physical connectors take part, in the HVAC, piping and cable
 * tray/conduit domains, or only the electrical domain for wires. Preview and Next hold the
 * neighbouring nodes and are not set in this class.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.Revit;

public partial class ElementNode
{
    private Element m_vElement;
    private ElementType m_eType;

    private Connector m_vConnectorIn;
    private Connector m_vConnectorOut;
    /// <summary>
    /// Branch connectors; this list and m_vSubElementNodes are created together on the first
    /// branch, so both stay null when there is none.
    /// </summary>
    private IList<Connector> m_vSubConnectors;
    private IList<ElementNode> m_vSubElementNodes;
    private ElementNode m_vPreview;
    private ElementNode m_vNext;
    /// <summary>
    /// Number of qualifying connectors from GetConnectorCount; CheckValidConnector uses it to treat
    /// elements with fewer than 3, exactly 3 or exactly 4 connectors differently.
    /// </summary>
    private int m_iElementConnectorCount;

    public ElementNode(Element element)
    {
        m_vElement = null;
        m_eType = ElementType.Unknown;


        m_vConnectorIn = null;
        m_vConnectorOut = null;
        m_vSubConnectors = null;
        m_vSubElementNodes = null;
        m_vPreview = null;
        m_vNext = null;
        m_iElementConnectorCount = 0;

        m_vElement = element;
        m_eType = GetElementType(m_vElement);

        // The inlet is the first connector not connected to anything, of any domain or type; if
        // every connector is connected it stays null and CheckValidConnector later takes the first
        // qualifying End connector as the inlet.
        Connector innerConnector = null;
        var cSetIterator = GetCSI();
        while (cSetIterator.MoveNext())
            if (cSetIterator.Current is Connector item && !item.IsConnected)
            {
                innerConnector = item;

                break;
            }

        SetElementNode(innerConnector);
    }

    public ElementNode(Element element, Connector connector)
    {
        m_vElement = null;
        m_eType = ElementType.Unknown;


        m_vConnectorIn = null;
        m_vConnectorOut = null;
        m_vSubConnectors = null;
        m_vSubElementNodes = null;
        m_vPreview = null;
        m_vNext = null;
        m_iElementConnectorCount = 0;

        m_vElement = element;
        m_eType = GetElementType(m_vElement);

        // The caller chooses the inlet; SetElementNode keeps it out of the branches both by
        // reference and through IsSameConnector.
        SetElementNode(connector);
    }



    private void SetElementNode(Connector conn)
    {
        // Counted before the loop because CheckValidConnector branches on the total, not on how
        // many connectors have been seen so far.
        m_iElementConnectorCount = GetConnectorCount();
        m_vConnectorIn = conn;
        var cSetIterator = GetCSI();
        while (cSetIterator.MoveNext())
        {
            var item = cSetIterator.Current as Connector;
            if (item == m_vConnectorIn)
                continue;
            // A non-wire keeps only HVAC, piping and cable tray/conduit connectors; a wire keeps
            // only electrical ones.
            if (m_eType != ElementType.Wire &&
                item != null && item.Domain != Domain.DomainHvac &&
                item.Domain != Domain.DomainPiping &&
                item.Domain != Domain.DomainCableTrayConduit)
                continue;
            if (m_eType == ElementType.Wire &&
                item != null && item.Domain != Domain.DomainElectrical)
                continue;
            if (item != null && (item.ConnectorType == ConnectorType.End ||
                                    item.ConnectorType == ConnectorType.Curve ||
                                    item.ConnectorType == ConnectorType.Physical))
            {
                // A connector at the inlet's position whose references meet the inlet's references
                // counts as the inlet itself and is dropped.
                if (m_vConnectorIn != null && IsSameConnector(m_vConnectorIn, item))
                    continue;

                // Anything that is not taken as the inlet or the outlet is kept as a branch connector.
                if (!CheckValidConnector(item) && item != m_vConnectorIn)
                {
                    // Reaching here means CheckValidConnector neither chose item as the outlet nor
                    // just made it the inlet, which is why the test calls it before comparing item
                    // with m_vConnectorIn.
                    if (m_vSubConnectors == null)
                    {
                        m_vSubConnectors = new List<Connector>();
                        m_vSubElementNodes = new List<ElementNode>();
                    }

                    m_vSubConnectors.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when conn becomes the outlet; making conn the inlet, or promoting an
    /// earlier branch to outlet, returns false, so the caller drops conn in the first case and
    /// keeps it as a branch in the second. Only End connectors are considered, and Sprinklers,
    /// AirTerminal and Unknown elements never get an inlet or outlet here.
    /// </summary>
    private bool CheckValidConnector(Connector conn)
    {
        var matched = false;
        if (conn.ConnectorType == ConnectorType.End)
        {
            if (m_eType == ElementType.Duct || m_eType == ElementType.Pipe ||
                m_eType == ElementType.FlexDuct || m_eType == ElementType.FlexPipe ||
                m_eType == ElementType.CableTray || m_eType == ElementType.Conduit ||
                m_eType == ElementType.Wire)
            {
                if (m_vConnectorIn == null)
                {
                    m_vConnectorIn = conn;
                }
                else if (m_iElementConnectorCount < 3)
                {
                    // With fewer than 3 connectors, any End connector away from the inlet's
                    // position becomes the outlet, replacing an earlier one; a pipe's first end
                    // becomes the inlet and its second the outlet.
                    if (!m_vConnectorIn.Origin.IsAlmostEqualTo(conn.Origin))
                    {
                        m_vConnectorOut = conn;
                        matched = true;
                    }
                }
                else if (m_iElementConnectorCount >= 3)
                {
                    // With 3 or more, only the first End connector that IsSameConnector does not
                    // tie to the inlet becomes the outlet; later ones stay branches.
                    if (m_vConnectorOut == null &&
                        !IsSameConnector(m_vConnectorIn, conn))
                    {
                        m_vConnectorOut = conn;
                        matched = true;
                    }
                }
            }
            else if (m_eType == ElementType.FamilyInstance || m_eType == ElementType.Equiment)
            {
                if (m_vConnectorIn == null)
                {
                    m_vConnectorIn = conn;
                }
                else if (!m_vConnectorIn.Origin.IsAlmostEqualTo(conn.Origin))
                {
                    if (m_iElementConnectorCount < 3)
                    {
                        m_vConnectorOut = conn;
                        matched = true;
                    }
                    else if (m_iElementConnectorCount == 3)
                    {
                        // With three connectors, the first non-inlet one finds no branch yet and
                        // is kept as a branch. The second is compared with it: if the branch's
                        // GetAngleTo value from the inlet is at least conn's, the branch is
                        // promoted to outlet and conn becomes the branch; otherwise conn becomes
                        // the outlet.
                        if (m_vSubConnectors != null && m_vSubConnectors.Count > 0)
                            if (m_vConnectorIn.GetAngleTo(m_vSubConnectors.ElementAt(0)) >=
                                m_vConnectorIn.GetAngleTo(conn))
                            {
                                m_vConnectorOut = m_vSubConnectors.ElementAt(0);
                                m_vSubConnectors.RemoveAt(0);
                            }
                            else if (m_vConnectorOut == null)
                            {
                                m_vConnectorOut = conn;
                                matched = true;
                            }
                    }
                    else if (m_iElementConnectorCount == 4)
                    {
                        // With four connectors, the outlet is the first End connector whose Z axis
                        // is parallel or opposite to the inlet's; the others become branches.
                        if (IsParallelToConnectorIn(conn) && m_vConnectorOut == null)
                        {
                            m_vConnectorOut = conn;
                            matched = true;
                        }
                    }
                }
            }
        }

        return matched;
    }

    /// <summary>
    /// True when both connectors share an origin and a type among End, Curve and Physical, and some
    /// pair of their referenced connectors of those types also shares an origin.
    /// </summary>
    private bool IsSameConnector(Connector conn1, Connector conn2)
    {
        var matched = false;
        if (conn1.Origin.IsAlmostEqualTo(conn2.Origin) &&
            conn1.ConnectorType == conn2.ConnectorType)
            if ((conn1.ConnectorType == ConnectorType.End ||
                 conn1.ConnectorType == ConnectorType.Curve ||
                 conn1.ConnectorType == ConnectorType.Physical) &&
                (conn2.ConnectorType == ConnectorType.End ||
                 conn2.ConnectorType == ConnectorType.Curve ||
                 conn2.ConnectorType == ConnectorType.Physical))
            {
                var iterator1 = conn1.AllRefs.ForwardIterator();
                var iterator2 = conn2.AllRefs.ForwardIterator();
                while (iterator1.MoveNext())
                {
                    var ref1 = iterator1.Current as Connector;
                    // Reset restarts the inner pass for each ref1; without it only the first ref1
                    // would be compared against conn2's references.
                    iterator2.Reset();
                    while (iterator2.MoveNext())
                    {
                        var ref2 = iterator2.Current as Connector;
                        if ((ref1.ConnectorType == ConnectorType.End ||
                             ref1.ConnectorType == ConnectorType.Curve ||
                             ref1.ConnectorType == ConnectorType.Physical) &&
                            (ref2.ConnectorType == ConnectorType.End ||
                             ref2.ConnectorType == ConnectorType.Curve ||
                             ref2.ConnectorType == ConnectorType.Physical))
                            if (ref1.Origin.IsAlmostEqualTo(ref2.Origin))
                                matched = true;
                    }
                }
            }

        return matched;
    }

    /// <summary>
    /// Tests whether conn lies straight on from the inlet through the element's insertion point.
    /// With the inlet at (0,0,0), the point at (1,0,0) and conn at (3,0,0), both unit directions
    /// are (1,0,0) and the result is true; conn at (1,2,0) gives (0,1,0) and false. It reads the
    /// inlet and a LocationPoint, so both must exist.
    /// </summary>
    private bool SpecialCompareConnector(Connector conn)
    {
        var matched = false;
        if (conn != null && m_vElement is FamilyInstance)
        {
            var pnt1 = m_vConnectorIn.Origin;
            var pnt2 = ((m_vElement.Location as LocationPoint).Point);
            var pnt3 = conn.Origin;
            var dir1 = pnt2 - pnt1;
            dir1 = dir1.Normalize();
            var dir2 = pnt3 - pnt2;
            dir2 = dir2.Normalize();
            if (dir1.IsAlmostEqualTo(dir2)) matched = true;
        }

        return matched;
    }

    private bool IsParallelToConnectorIn(Connector conn)
    {
        var matched = false;
        if (conn != null && m_vElement is FamilyInstance)
            if (conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(m_vConnectorIn.CoordinateSystem.BasisZ) ||
                conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-m_vConnectorIn.CoordinateSystem.BasisZ))
                matched = true;

        return matched;
    }

    /// <summary>
    /// Applies the same type and domain rules as SetElementNode's filter, so the count covers the
    /// connectors that loop considers, inlet included.
    /// </summary>
    private int GetConnectorCount()
    {
        var iCount = 0;
        var cSetIterator = GetCSI();
        while (cSetIterator.MoveNext())
            if (cSetIterator.Current is Connector item)
                if (item.ConnectorType == ConnectorType.End ||
                    item.ConnectorType == ConnectorType.Curve ||
                    item.ConnectorType == ConnectorType.Physical)
                    if ((item.Domain == Domain.DomainCableTrayConduit || item.Domain == Domain.DomainHvac ||
                         item.Domain == Domain.DomainPiping) && m_eType != ElementType.Wire)
                        iCount++;
                    else if (item.Domain == Domain.DomainElectrical && m_eType == ElementType.Wire)
                        iCount++;

        return iCount;
    }

    /// <summary>
    /// Duct is matched before FamilyInstance; family instances are split by category into Equiment,
    /// Sprinklers, AirTerminal or FamilyInstance, and any other element is Unknown.
    /// </summary>
    private ElementType GetElementType(Element elem)
    {
        var eType = ElementType.Duct;
        if (elem is Duct)
            eType = ElementType.Duct;
        else if (elem is FamilyInstance)
        {
            var catId = (BuiltInCategory)elem.Category.Id.IntegerValue;
            if (catId == BuiltInCategory.OST_MechanicalEquipment ||
                catId == BuiltInCategory.OST_PlumbingFixtures)
                eType = ElementType.Equiment;
            else if (catId == BuiltInCategory.OST_Sprinklers)
                eType = ElementType.Sprinklers;
            else if (catId == BuiltInCategory.OST_DuctTerminal)
                eType = ElementType.AirTerminal;
            else
                eType = ElementType.FamilyInstance;
        }
        else if (elem is Pipe)
            eType = ElementType.Pipe;
        else if (elem is FlexDuct)
            eType = ElementType.FlexDuct;
        else if (elem is FlexPipe)
            eType = ElementType.FlexPipe;
        else if (elem is Wire)
            eType = ElementType.Wire;
        else if (elem is Conduit)
            eType = ElementType.Conduit;
        else if (elem is CableTray)
            eType = ElementType.CableTray;
        else
            eType = ElementType.Unknown;

        return eType;
    }

    public Element Element => m_vElement;

    public ElementType Type => m_eType;

    /// <summary>
    /// Settable, so code outside the constructor can replace the choice made by SetElementNode.
    /// </summary>
    public Connector ConnectorIn
    {
        get => m_vConnectorIn;
        set => m_vConnectorIn = value;
    }

    public Connector ConnectorOut
    {
        get => m_vConnectorOut;
        set => m_vConnectorOut = value;
    }

    public IList<Connector> SubConnectors => m_vSubConnectors;

    public IList<ElementNode> SubElementNode => m_vSubElementNodes;

    public ElementNode Preview
    {
        get => m_vPreview;
        set => m_vPreview = value;
    }

    public ElementNode Next
    {
        get => m_vNext;
        set => m_vNext = value;
    }

    public int ElementConnectorCount => m_iElementConnectorCount;

    /// <summary>
    /// The element's connectors: a MEP curve's own, a family instance's MEP model's; an element
    /// with neither gives an empty set.
    /// </summary>
    public ConnectorSetIterator GetCSI()
    {
        // ForwardIterator gives a new iterator before the first item, so each caller starts a full
        // pass with MoveNext.
        var connectors = (m_vElement as MEPCurve)?.ConnectorManager?.Connectors ??
                         (m_vElement as FamilyInstance)?.MEPModel?.ConnectorManager?.Connectors ?? new ConnectorSet();
        return connectors.ForwardIterator();
    }
}
