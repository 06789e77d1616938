// Stand-in for the program's hidden string table (Bootstrap.EmbeddedResourceLoader): the table is not
// part of this project and is not recreated. GetString returns a placeholder that names the id and
// holds nothing else, so the stylesheet and the clean-up pairs it hides stay unknown.
namespace Bootstrap
{
	internal static class EmbeddedResourceLoader
	{
		public static string GetString(int id)
		{
			return "S" + id;
		}
	}
}
