/*
 * Checks that GetLightDist draws a file's light distribution as a square bitmap of the requested
 * size. The input is EULUMDAT text built by Ldt and stored as catalogue files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace DatabaseAccess.Tests
{
    public class LightDistributionTests : IDisposable
    {
        private readonly TestCatalogue _catalogue = new TestCatalogue();

        public void Dispose()
        {
            _catalogue.Dispose();
        }

        /// <summary>
        /// EULUMDAT text with C planes every 90° and gamma angles every 45°, holding the given
        /// stored planes.
        /// </summary>
        public static byte[] Ldt(int symmetry, params double[][] planes)
        {
            var lines = new List<string> { "Test", "1", symmetry.ToString(), "4", "90", "5", "45" };
            lines.AddRange(new[] { "report", "name", "number", "file", "date" });
            lines.AddRange(Enumerable.Repeat("0", 13));
            lines.AddRange(new[] { "1", "1", "LED", "1000", "3000", "80", "10" });
            lines.AddRange(Enumerable.Repeat("0", 10));
            // Four C-plane angles come first, then five gamma angles, so each stored plane needs
            // five values.
            lines.AddRange(new[] { "0", "90", "180", "270", "0", "45", "90", "135", "180" });
            // Each value gets one decimal and a comma, whatever the culture: 300 becomes "300,0".
            lines.AddRange(planes.SelectMany(plane => plane).Select(value => value.ToString("0.0").Replace('.', ',')));
            return Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");
        }

        [Fact]
        public void LightDistributionPictureShowsTheCurveOfItsFile()
        {
            _catalogue.AddFile(501, 0, "round.ldt", "", 0, 0, Ldt(1, new double[] { 300, 200, 50, 0, 0 }));
            // Symmetry 1 stores one plane and symmetry 2 stores three, so the two files must give
            // different pictures.
            _catalogue.AddFile(502, 0, "asymmetric.ldt", "", 0, 0, Ldt(2, new double[] { 300, 300, 300, 0, 0 }, new double[] { 100, 50, 0, 0, 0 }, new double[] { 20, 10, 0, 0, 0 }));
            DataAccess access = _catalogue.Open();

            byte[] round = access.GetLightDist(501, 138);
            byte[] asymmetric = access.GetLightDist(502, 138);

            // A 24-bit BMP, 138 x 138, with red curve pixels on white.
            Assert.Equal("BM", Encoding.ASCII.GetString(round, 0, 2));
            // Offsets 18 and 22 hold the bitmap's width and height, and the pixel data starts at
            // offset 54.
            Assert.Equal(138, BitConverter.ToInt32(round, 18));
            Assert.Equal(138, BitConverter.ToInt32(round, 22));
            // A zero among the sampled bytes shows that some pixel is not white.
            Assert.Contains(round.Skip(54).Where((value, index) => index % 3 == 0), value => value == 0);
            Assert.NotEqual(round, asymmetric);

            // File id 0 gives null.
            Assert.Null(access.GetLightDist(0, 138));
        }
    }
}
