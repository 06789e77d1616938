using System.Collections.Generic;

namespace Pridelix
{
    /// <summary>
    /// A named compiler profile: the programs run one after another on a compile
    /// </summary>
    public sealed class CompilerProfile
    {
        public string profileName;
        public bool livepreview;
        public List<CompilerSettings> compiler;

        public CompilerProfile(string name)
        {
            profileName = name;
            compiler = new List<CompilerSettings>();
        }

        /// <summary>
        /// Copy with its own list, so that changes to the list of the original do not reach it.
        /// </summary>
        public CompilerProfile(CompilerProfile profile)
        {
            profileName = profile.profileName;
            livepreview = profile.livepreview;
            compiler = new List<CompilerSettings>(profile.compiler);
        }

        public void addCompiler(int index, CompilerSettings settings)
        {
            compiler.Insert(index, settings);
        }
    }
}
