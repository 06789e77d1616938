using System.Resources;

namespace Pridelix
{
    /// <summary>
    /// Texts of the input/output messages (Language.resx)
    /// </summary>
    public static class Language
    {
        public static readonly ResourceManager ioManager = new ResourceManager(typeof(Language).FullName, typeof(Language).Assembly);
    }
}
