// Stand-in for the string table that Core.StringResources reads in the original build. This project
// does not have that table and does not recreate it: every id gives a placeholder that only names
// the id, the same text for the same id, whichever of fc, Get and GetString asks for it.
namespace Core
{
    internal static class StringResources
    {
        public static string fc(int id)
        {
            return "S" + id;
        }

        public static string Get(int id)
        {
            return fc(id);
        }

        public static string GetString(int id)
        {
            return fc(id);
        }
    }
}
