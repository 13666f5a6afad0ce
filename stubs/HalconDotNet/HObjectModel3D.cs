// Stand-in for HALCON's 3D object models and 3D scenes: not HALCON. Models hold real points
// (and triangles) and are written as binary PLY; a scene only keeps its settings, and displaying
// it raises error 5185 since there is no OpenGL here (see ../shared/HALCON-STANDIN.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HalconDotNet
{
    public class HObjectModel3D : HHandle
    {
        /// <summary>Points {x, y, z, row, column}; row and column are -1 for points not made from images.</summary>
        internal List<double[]> Points = new List<double[]>();
        internal List<int[]> Triangles = new List<int[]>();

        /// <summary>One point per pixel of the three images' common domain.</summary>
        public void XyzToObjectModel3d(HImage x, HImage y, HImage z)
        {
            Points = x.Domain.Intersection(y.Domain).Intersection(z.Domain).Pixels
                .Select(p => { int i = p.r * x.W + p.c; return new[] { x.Ch[0][i], y.Ch[0][i], z.Ch[0][i], p.r, p.c }; }).ToList();
            Triangles = new List<int[]>();
        }

        public HObjectModel3D SelectPointsObjectModel3d(string attrib, double minValue, double maxValue)
        {
            int k = Array.IndexOf(new[] { "point_coord_x", "point_coord_y", "point_coord_z" }, attrib);
            if (k < 0) throw HTuple.Err(9515, "Attribute not supported: " + attrib);
            return new HObjectModel3D { Points = Points.Where(p => p[k] >= minValue && p[k] <= maxValue).ToList() };
        }

        /// <summary>"xyz_mapping": two triangles per 2x2 pixel cell whose four points all exist.</summary>
        public HObjectModel3D TriangulateObjectModel3d(string method, HTuple genParamName, HTuple genParamValue, out int information)
        {
            if (method != "xyz_mapping") throw HTuple.Err(9515, "Method not supported: " + method);
            var at = new Dictionary<(int, int), int>();
            for (int i = 0; i < Points.Count; i++) at[((int)Points[i][3], (int)Points[i][4])] = i;
            var res = new HObjectModel3D { Points = Points };
            foreach (var p in at)
            {
                int r = p.Key.Item1, c = p.Key.Item2;
                if (at.TryGetValue((r, c + 1), out int b) && at.TryGetValue((r + 1, c), out int d) && at.TryGetValue((r + 1, c + 1), out int e))
                {
                    res.Triangles.Add(new[] { p.Value, b, d });
                    res.Triangles.Add(new[] { b, e, d });
                }
            }
            information = 0;
            return res;
        }

        public void WriteObjectModel3d(string fileType, string fileName, HTuple genParamName, HTuple genParamValue)
        {
            if (fileType != "ply_binary") throw HTuple.Err(9515, "File type not supported: " + fileType);
            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                w.Write(Encoding.ASCII.GetBytes("ply\nformat binary_little_endian 1.0\nelement vertex " + Points.Count +
                    "\nproperty float x\nproperty float y\nproperty float z\nelement face " + Triangles.Count +
                    "\nproperty list uchar int vertex_indices\nend_header\n"));
                foreach (double[] p in Points) { w.Write((float)p[0]); w.Write((float)p[1]); w.Write((float)p[2]); }
                foreach (int[] t in Triangles) { w.Write((byte)3); foreach (int i in t) w.Write(i); }
            }
        }

        internal double[] Box(int k) { return new[] { Points.Min(p => p[k]), Points.Max(p => p[k]) }; }

        internal HTuple Param(string name)
        {
            if (Points.Count == 0) throw HTuple.Err(9514, "Object model has no points");
            double[][] b = { Box(0), Box(1), Box(2) };
            switch (name)
            {
                case "center": return new HTuple(b.Select(x => (x[0] + x[1]) / 2).ToArray());
                case "diameter": return new HTuple(Math.Sqrt(b.Sum(x => (x[1] - x[0]) * (x[1] - x[0]))));
                default: throw HTuple.Err(9515, "Parameter not supported: " + name);
            }
        }

        /// <summary>The points seen through the camera with the pose, each as a one-point contour.</summary>
        internal HXLDCont Project(HTuple camParam, HTuple pose)
        {
            double[] m = HOperatorSet.PoseMatrix(pose.Ds());
            return new HXLDCont(Points.Select(p =>
            {
                double x = m[0] * p[0] + m[1] * p[1] + m[2] * p[2] + m[3], y = m[4] * p[0] + m[5] * p[1] + m[6] * p[2] + m[7],
                    z = m[8] * p[0] + m[9] * p[1] + m[10] * p[2] + m[11];
                double[] rc = HOperatorSet.Project(camParam, x, y, z);
                return new[] { rc };
            }).Where(c => !double.IsNaN(c[0][0])));
        }
    }

    /// <summary>A 3D scene: cameras, instances and their settings. It cannot be displayed here.</summary>
    internal class HScene3D : HHandle
    {
        internal List<HTuple> Cameras = new List<HTuple>();
        internal List<(HTuple model, HTuple pose)> Instances = new List<(HTuple, HTuple)>();
        internal Dictionary<(long, string), HTuple> InstanceParams = new Dictionary<(long, string), HTuple>();
    }
}
