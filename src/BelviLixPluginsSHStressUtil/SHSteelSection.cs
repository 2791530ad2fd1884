using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// A steel member's section by its specification (mm): "C h x b x t" a channel, "I h x b x tw x
    /// tf" (or "I h x b x t") an I-section, "L h x b x t" (or "L h x t") an angle with its leg h
    /// upright. Made of rectangles, it bends about its horizontal axis through its centroid: W =
    /// I / (the farthest fibre's distance); its upright web (or leg) takes the shear.
    /// </summary>
    public class SHSteelSection
    {
        private SHSteelSection(double[][] rectangles, double height, double shearArea)
        {
            // Each rectangle is its width, its height and its centre's height above the bottom.
            double area = rectangles.Sum(r => r[0] * r[1]);
            double centroid = rectangles.Sum(r => r[0] * r[1] * r[2]) / area;
            double inertia = rectangles.Sum(r => r[0] * Math.Pow(r[1], 3) / 12 + r[0] * r[1] * Math.Pow(r[2] - centroid, 2));
            W = inertia / Math.Max(centroid, height - centroid);
            ShearArea = shearArea;
        }

        /// <summary>
        /// The elastic section modulus, mm³.
        /// </summary>
        public double W { get; }

        /// <summary>
        /// The area that takes the shear, mm².
        /// </summary>
        public double ShearArea { get; }

        /// <summary>
        /// Null for a specification of no such form (none, a rod ...).
        /// </summary>
        public static SHSteelSection Parse(string specification)
        {
            Match m = Regex.Match(specification ?? "", @"^\s*([CIL])\s*(\d+(?:\.\d+)?(?:\s*[xX*]\s*\d+(?:\.\d+)?)+)\s*$");
            if (!m.Success)
            {
                return null;
            }
            double[] d = Regex.Split(m.Groups[2].Value, @"\s*[xX*]\s*").Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            double h = d[0];
            switch (m.Groups[1].Value)
            {
                case "L":
                    if (d.Length > 3)
                    {
                        return null;
                    }
                    double b = d.Length == 3 ? d[1] : h, t = d[d.Length - 1];
                    return new SHSteelSection(new[] { new[] { t, h, h / 2 }, new[] { b - t, t, t / 2 } }, h, t * h);
                default:
                    if (d.Length < 3 || d.Length > 4 || m.Groups[1].Value == "C" && d.Length == 4)
                    {
                        return null;
                    }
                    double width = d[1], tw = d[2], tf = d.Length == 4 ? d[3] : d[2];
                    return new SHSteelSection(new[] { new[] { width, tf, tf / 2 }, new[] { tw, h - 2 * tf, h / 2 }, new[] { width, tf, h - tf / 2 } }, h, tw * (h - 2 * tf));
            }
        }
    }
}
