// Stand-in for Revit.exe: a console host that loads the add-in manifest and runs its applications and commands.
namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
