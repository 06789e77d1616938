/*
 * Checks that PridelixSettings keeps its values in the current user's registry. The test clears
 * the settings key, lets a first instance fill in the defaults, and then reads back through a
 * second instance what the first one set.
 */
using System.Drawing;
using Microsoft.Win32;
using Pridelix;
using Xunit;

namespace Tests
{
    public class PridelixSettingsTests
    {
        [Fact]
        public void FirstStartWritesTheDefaultsTheEditorReadsAndLaterStartsKeepWhatWasSet()
        {
            // The false argument means no exception is thrown when the key is already missing.
            Registry.CurrentUser.DeleteSubKeyTree(PridelixSettings.settingsPath, false);

            PridelixSettings first = new PridelixSettings();
            Assert.Equal(Color.FromArgb(255, 255, 255, 255), first.getColorWF((string)first.getValue("foreground")));
            Assert.Equal(Color.FromArgb(255, 0, 54, 135), first.getColorWF((string)first.getValue("CommandForeground")));
            Assert.Equal("Consolas", first.getValue("fontfamily"));
            Assert.Equal("True", first.getValue("spellcheck"));
            Assert.Equal("0", first.getValue("pdfviewer"));
            Assert.Equal("auto", first.getValue("Language"));

            first.setValue("fontsize", "12");
            first.setValue("background", Color.FromArgb(1, 2, 3));
            PridelixSettings second = new PridelixSettings();

            Assert.Equal("12", second.getValue("fontsize"));
            // A Color is stored as its "R,G,B" string, here "1,2,3".
            Assert.Equal("1,2,3", second.getValue("background"));
            // A name with no stored value gives back the fallback that was passed in.
            Assert.Equal("fallback", second.getValue("noSuchSetting", "fallback"));
        }
    }
}
