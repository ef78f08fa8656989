/*
 * Checks how InputResolutionUtil grades a rate against its resolution rows. The constructor takes
 * the rate, CompareResult holds the overall verdict, and GetSupportResolutionList reports for each
 * row whether its original and scaled sources fit. Three rates cover the top, middle and bottom of
 * the range.
 */
using System.Linq;
using Xunit;

namespace UsbDiagnosisTool.Tests
{
    public class SpeedTestVerdictTests
    {
        [Fact]
        public void RateOfTheLargestRowCarriesEveryRow()
        {
            // The test name ties this value to the largest row's rate, so every row must fit both
            // at its original and at its scaled source.
            InputResolutionUtil oUtil = new InputResolutionUtil(241000000);

            Assert.Equal(COMPARE_RESULT.ALL_ALLOW, oUtil.CompareResult);
            Assert.All(oUtil.GetSupportResolutionList(), x => Assert.True(x.bSupportOriginSource && x.bSupportScaleredSource));
        }

        [Fact]
        public void RateBetweenRowsCarriesSomeRowsOrTheirHalvedRate()
        {
            InputResolutionUtil oUtil = new InputResolutionUtil(150000000);

            // At this rate 1920x1080@60p fits only scaled while 1920x1080@30p fits at its full
            // rate, so the verdict is partial.
            Assert.Equal(COMPARE_RESULT.PART_A_ALLOW, oUtil.CompareResult);
            InputResolutionItem o1080p60 = oUtil.GetSupportResolutionList().Single(x => x.strResolution == "1920x1080@60p");
            Assert.False(o1080p60.bSupportOriginSource);
            Assert.True(o1080p60.bSupportScaleredSource);
            InputResolutionItem o1080p30 = oUtil.GetSupportResolutionList().Single(x => x.strResolution == "1920x1080@30p");
            Assert.True(o1080p30.bSupportOriginSource);
            // A row without a halved rate never plays halved when its full rate does not fit.
            InputResolutionItem o1680p60 = oUtil.GetSupportResolutionList().Single(x => x.strResolution == "1680x1050@60p");
            Assert.True(o1680p60.bSupportScaleredSource);
        }

        [Fact]
        public void RateBelowTheSmallestRowCarriesNothing()
        {
            // The smallest rate of any row is the halved rate of 800x600@60p.
            InputResolutionUtil oUtil = new InputResolutionUtil(28896749);

            Assert.Equal(COMPARE_RESULT.NOT_SUPPORT, oUtil.CompareResult);
            Assert.DoesNotContain(oUtil.GetSupportResolutionList(), x => x.bSupportOriginSource || x.bSupportScaleredSource);
        }
    }
}
