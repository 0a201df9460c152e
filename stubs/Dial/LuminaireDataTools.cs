// Stand-in for the outside Dial.Dialux.LuminaireData.LuminaireDataTools library: an EULUMDAT (LDT)
// reader, a plain light distribution curve picture instead of the real renderer, and the data
// items of an article read from the catalogue.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Structure;

namespace Dial.Dialux.LuminaireData.LuminaireDataTools
{
    /// <summary>
    /// Photometry of an EULUMDAT file. Intensities hold every C plane in cd/klm, already unfolded
    /// from the planes that the file's symmetry indicator stores.
    /// </summary>
    public class Eulumdat2Impl
    {
        public int Symmetry { get; set; }
        public double[] CAngles { get; set; }
        public double[] GammaAngles { get; set; }
        public double[][] Intensities { get; set; }
    }

    public static class LuminaireFileReader
    {
        /// <summary>
        /// Parses EULUMDAT text into the given photometry.
        /// </summary>
        public static void LoadLuminaireStream(byte[] content, Eulumdat2Impl luminaire)
        {
            string[] lines = Encoding.UTF8.GetString(content).Split('\n').Select(line => line.Trim()).ToArray();
            Func<int, double> number = index => double.Parse(lines[index].Replace(',', '.'), CultureInfo.InvariantCulture);

            int symmetry = (int)number(2);
            int mc = (int)number(3);
            int ng = (int)number(5);
            // Lamp sets take six lines each, then ten direct ratios follow.
            int cStart = 26 + 6 * (int)number(25) + 10;
            int gammaStart = cStart + mc;
            int intensityStart = gammaStart + ng;

            luminaire.Symmetry = symmetry;
            luminaire.CAngles = Enumerable.Range(cStart, mc).Select(number).ToArray();
            luminaire.GammaAngles = Enumerable.Range(gammaStart, ng).Select(number).ToArray();
            luminaire.Intensities = Enumerable.Range(0, mc)
                .Select(plane => Enumerable.Range(intensityStart + StoredPlane(symmetry, mc, plane) * ng, ng).Select(number).ToArray())
                .ToArray();
        }

        /// <summary>
        /// Index among the stored planes that holds the given plane: 0 stores all planes, 1 one
        /// plane, 2 C0-C180, 3 C270-C90, 4 C0-C90.
        /// </summary>
        private static int StoredPlane(int symmetry, int mc, int plane)
        {
            switch (symmetry)
            {
                case 1:
                    return 0;
                case 2:
                    return plane <= mc / 2 ? plane : mc - plane;
                case 3:
                    // Mirrored at the C90-C270 plane, then counted from C270.
                    if (plane > mc / 4 && plane < 3 * mc / 4)
                        plane = mc / 2 - plane;
                    return (plane - 3 * mc / 4 + 2 * mc) % mc;
                case 4:
                    plane = plane > mc / 2 ? mc - plane : plane;
                    return plane > mc / 4 ? mc / 2 - plane : plane;
                default:
                    return plane;
            }
        }
    }

    public class PolarLdcSettings
    {
        /// <summary>
        /// Width and height of the picture in pixels.
        /// </summary>
        public int Size { get; set; }
    }

    public static class LuminaireGraphicsCreator
    {
        /// <summary>
        /// Plain stand-in for the renderer: a Size x Size BMP, white, with the C0-C180 curve drawn
        /// in red around the centre, nadir downwards, scaled to the highest intensity.
        /// </summary>
        public static byte[] LoadPolarLdc(Eulumdat2Impl luminaire, PolarLdcSettings settings)
        {
            int size = settings.Size;
            double[] c0 = luminaire.Intensities[0];
            double[] c180 = luminaire.Intensities[NearestPlane(luminaire.CAngles, 180)];
            double max = Math.Max(c0.Max(), c180.Max());
            double scale = max > 0 ? (size / 2.0 - 2) / max : 0;

            // C180 from the zenith down to the nadir on the left, then C0 back up on the right.
            var points = new List<double[]>();
            for (int i = luminaire.GammaAngles.Length - 1; i >= 0; i--)
                points.Add(Point(-c180[i] * scale, luminaire.GammaAngles[i], size));
            for (int i = 0; i < luminaire.GammaAngles.Length; i++)
                points.Add(Point(c0[i] * scale, luminaire.GammaAngles[i], size));

            var curve = new bool[size, size];
            for (int i = 1; i < points.Count; i++)
            {
                double[] from = points[i - 1];
                double[] to = points[i];
                int steps = (int)Math.Ceiling(Math.Max(Math.Abs(to[0] - from[0]), Math.Abs(to[1] - from[1]))) + 1;
                for (int step = 0; step <= steps; step++)
                {
                    int x = (int)Math.Round(from[0] + (to[0] - from[0]) * step / steps);
                    int y = (int)Math.Round(from[1] + (to[1] - from[1]) * step / steps);
                    if (x >= 0 && x < size && y >= 0 && y < size)
                        curve[x, y] = true;
                }
            }
            return ToBitmap(curve, size);
        }

        private static int NearestPlane(double[] cAngles, double angle)
        {
            int nearest = 0;
            for (int i = 1; i < cAngles.Length; i++)
                if (Math.Abs(cAngles[i] - angle) < Math.Abs(cAngles[nearest] - angle))
                    nearest = i;
            return nearest;
        }

        /// <summary>
        /// Picture coordinates of a radius (negative to the left) at a gamma angle.
        /// </summary>
        private static double[] Point(double radius, double gamma, int size)
        {
            double angle = gamma * Math.PI / 180;
            return new[] { size / 2.0 + radius * Math.Sin(angle), size / 2.0 + Math.Abs(radius) * Math.Cos(angle) };
        }

        /// <summary>
        /// A 24-bit bottom-up BMP: white, red where the curve is.
        /// </summary>
        private static byte[] ToBitmap(bool[,] curve, int size)
        {
            int stride = (size * 3 + 3) / 4 * 4;
            var bitmap = new byte[54 + stride * size];
            bitmap[0] = (byte)'B';
            bitmap[1] = (byte)'M';
            BitConverter.GetBytes(bitmap.Length).CopyTo(bitmap, 2);
            BitConverter.GetBytes(54).CopyTo(bitmap, 10);
            BitConverter.GetBytes(40).CopyTo(bitmap, 14);
            BitConverter.GetBytes(size).CopyTo(bitmap, 18);
            BitConverter.GetBytes(size).CopyTo(bitmap, 22);
            bitmap[26] = 1;
            bitmap[28] = 24;
            BitConverter.GetBytes(stride * size).CopyTo(bitmap, 34);

            for (int y = 0; y < size; y++)
            {
                int offset = 54 + (size - 1 - y) * stride;
                for (int x = 0; x < size; x++)
                {
                    byte other = curve[x, y] ? (byte)0 : (byte)255;
                    bitmap[offset + x * 3] = other;
                    bitmap[offset + x * 3 + 1] = other;
                    bitmap[offset + x * 3 + 2] = 255;
                }
            }
            return bitmap;
        }
    }

    /// <summary>
    /// A luminaire part with its light emitting objects.
    /// </summary>
    public class DataItem
    {
        public List<LEO> LEOList { get; set; }
    }

    public static class ULDEngine
    {
        /// <summary>
        /// The article's light emitting surfaces as one data item. Throws for an article that was
        /// not read from a catalogue.
        /// </summary>
        public static List<DataItem> GetDataItems(Article article)
        {
            if (article.LEOList == null)
                throw new InvalidOperationException("The article was not read from a catalogue.");

            return new List<DataItem> { new DataItem { LEOList = article.LEOList } };
        }
    }
}
