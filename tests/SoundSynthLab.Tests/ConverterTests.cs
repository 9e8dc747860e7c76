using System;
using SoundSynthLab.Common;
using Xunit;

namespace SoundSynthLab.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void CentileConverter_TruncatesFractionsToPercentAndScalesBack()
        {
            var converter = new CentileConverter();

            Assert.Equal(45, converter.Convert(0.459, typeof(double), null, ""));
            Assert.Equal(45, converter.Convert(0.451f, typeof(double), null, ""));
            Assert.Equal(45, converter.Convert(0.459m, typeof(double), null, ""));

            Assert.Equal(0.37, (double)converter.ConvertBack(37.0, typeof(double), null, ""), 10);
            Assert.Equal(0.37f, (float)converter.ConvertBack(37.0, typeof(float), null, ""), 6);
            Assert.Equal(0.37m, converter.ConvertBack(37.0, typeof(decimal), null, ""));
        }

        [Fact]
        public void MiliConverter_TruncatesFractionsToPerMilleAndScalesBack()
        {
            var converter = new MiliConverter();

            Assert.Equal(456, converter.Convert(0.4569, typeof(double), null, ""));
            Assert.Equal(456, converter.Convert(0.4561f, typeof(double), null, ""));
            Assert.Equal(456, converter.Convert(0.4569m, typeof(double), null, ""));

            Assert.Equal(0.375, (double)converter.ConvertBack(375.0, typeof(double), null, ""), 10);
            Assert.Equal(0.375f, (float)converter.ConvertBack(375.0, typeof(float), null, ""), 6);
            Assert.Equal(0.375m, converter.ConvertBack(375.0, typeof(decimal), null, ""));
        }

        [Fact]
        public void IntSource_IsScaledToEachFractionType()
        {
            var centile = new CentileConverter();
            var mili = new MiliConverter();

            Assert.Equal(0.45, (double)centile.Convert(45, typeof(double), null, ""), 10);
            Assert.Equal(0.45f, (float)centile.Convert(45, typeof(float), null, ""), 6);
            Assert.Equal(0.45m, centile.Convert(45, typeof(decimal), null, ""));
            Assert.Equal(0.456, (double)mili.Convert(456, typeof(double), null, ""), 10);
            Assert.Equal(0.456f, (float)mili.Convert(456, typeof(float), null, ""), 6);
            Assert.Equal(0.456m, mili.Convert(456, typeof(decimal), null, ""));
        }

        [Fact]
        public void OtherTypes_FallBackToOne()
        {
            var centile = new CentileConverter();
            var mili = new MiliConverter();

            Assert.Equal(1, centile.Convert("0.5", typeof(double), null, ""));
            Assert.Equal(1, centile.Convert(45, typeof(string), null, ""));
            Assert.Equal(1, centile.ConvertBack(37.0, typeof(int), null, ""));
            Assert.Equal(1, mili.Convert("0.5", typeof(double), null, ""));
            Assert.Equal(1, mili.Convert(456, typeof(string), null, ""));
            Assert.Equal(1, mili.ConvertBack(375.0, typeof(int), null, ""));
        }
    }
}
