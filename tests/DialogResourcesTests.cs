using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Pridelix;
using Xunit;

namespace Tests
{
    public class DialogResourcesTests
    {
        // The forms hold a MainWindow, a WPF type Mono cannot load, so each is named, not written typeof(X).
        static ComponentResourceManager Dialog(string name) => new ComponentResourceManager(typeof(PridelixSettings).Assembly.GetType("Pridelix." + name, true));

        [Fact]
        public void TheDialogsFindTheResourcesTheirInitializeComponentReads()
        {
            foreach (string form in new[] { "DocumentOptions", "SearchReplaceDialog", "NewProfile", "CustomizeAC" })
                Assert.NotNull(Dialog(form).GetResourceSet(CultureInfo.InvariantCulture, true, true));

            // NewProfile, like DocumentOptions, reads its entries by hidden keys only.
            ComponentResourceManager search = Dialog("SearchReplaceDialog");
            foreach (string name in new[] { "cobSearchPlace.Items", "cobSearchPlace.Items1", "cobSearchPlace.Items2", "cobSearchPlace.Items3", "cbReplaceForMaster.Items", "cbReplaceForMaster.Items1", "cbReplaceForMaster.Items2" })
                Assert.NotNull(search.GetString(name));
            foreach (string name in new[] { "pbSearchTab", "pictureBox5", "pbReplaceTab", "pictureBox3", "pbReplaceActive", "pbSearchActive" })
                Assert.IsAssignableFrom<Image>(search.GetObject(name + ".Image"));
        }
    }
}
