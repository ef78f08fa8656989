using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace UsbDiagnosisTool.Tests
{
    public class ResourceLayoutTests
    {
        /// <summary>
        /// DirectionPage and IsSupportIconConverter load "Resource/..." relative to the page, so the
        /// pages must build at the component root, beside the icons and loading frames.
        /// </summary>
        [Fact]
        public void PagesBuildBesideTheIconsTheyLoad()
        {
            Assembly oProgram = typeof(Controllayer).Assembly;
            using (ResourceReader oReader = new ResourceReader(oProgram.GetManifestResourceStream(oProgram.GetName().Name + ".g.resources")))
            {
                string[] strKeys = oReader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToArray();

                Assert.Contains("app.baml", strKeys);
                Assert.Contains("stringresource.baml", strKeys);
                Assert.Contains("directionpage.baml", strKeys);
                Assert.Contains("resultpage.baml", strKeys);
                Assert.Contains("resource/diagnosis_icon_ok.png", strKeys);
                Assert.Contains("resource/diagnosis_icon_list_ok.png", strKeys);
                Assert.Contains("resource/loading/diagnosis_loading_0125.png", strKeys);
            }
        }
    }
}
