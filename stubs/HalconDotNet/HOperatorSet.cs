// Stand-in for HALCON's HOperatorSet: not HALCON. Only the operators the project calls, in the
// tuple form; poses are [Tx, Ty, Tz, alpha, beta, gamma, 0] with R = Rx(alpha)*Ry(beta)*Rz(gamma)
// in degrees, homogeneous matrices 3x4 row by row (see ../shared/HALCON-STANDIN.md).
using System;
using System.Linq;

namespace HalconDotNet
{
    public static class HOperatorSet
    {
        static HWindow Win(HTuple t) { return (HWindow)t.Single; }

        // Tuples
        public static void TupleAdd(HTuple s1, HTuple s2, out HTuple sum) { sum = s1 + s2; }
        public static void TupleMax2(HTuple t1, HTuple t2, out HTuple max) { max = t1.TupleMax2(t2); }
        public static void TupleSplit(HTuple s, HTuple separator, out HTuple substrings) { substrings = s.TupleSplit(separator); }

        // Poses and cameras
        internal static double[] PoseMatrix(double[] p)
        {
            // The seventh value, the pose type, is never read, so every pose is treated as type 0;
            // HALCON also accepts other type codes for other rotation orders and conventions.
            double a = p[3] * Math.PI / 180, b = p[4] * Math.PI / 180, g = p[5] * Math.PI / 180;
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cg = Math.Cos(g), sg = Math.Sin(g);
            return new[] { cb * cg, -cb * sg, sb, p[0],
                ca * sg + sa * sb * cg, ca * cg - sa * sb * sg, -sa * cb, p[1],
                sa * sg - ca * sb * cg, sa * cg + ca * sb * sg, ca * cb, p[2] };
        }
        static HTuple MatrixPose(double[] m)
        {
            double d = 180 / Math.PI;
            return new HTuple(m[3], m[7], m[11], Math.Atan2(-m[6], m[10]) * d,
                Math.Asin(Math.Max(-1, Math.Min(1, m[2]))) * d, Math.Atan2(-m[1], m[0]) * d).TupleConcat(0);
        }
        public static void PoseToHomMat3d(HTuple pose, out HTuple homMat3D) { homMat3D = new HTuple(PoseMatrix(pose.Ds())); }
        /// <summary>The pose of the transformation "pose2, then pose1".</summary>
        public static void PoseCompose(HTuple poseLeft, HTuple poseRight, out HTuple poseCompose)
        {
            double[] a = PoseMatrix(poseLeft.Ds()), b = PoseMatrix(poseRight.Ds()), m = new double[12];
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 4; c++)
                    m[r * 4 + c] = a[r * 4] * b[c] + a[r * 4 + 1] * b[4 + c] + a[r * 4 + 2] * b[8 + c] + (c == 3 ? a[r * 4 + 3] : 0);
            poseCompose = MatrixPose(m);
        }
        public static void AxisAngleToQuat(HTuple axisX, HTuple axisY, HTuple axisZ, HTuple angle, out HTuple quat)
        {
            double x = (double)axisX, y = (double)axisY, z = (double)axisZ, n = Math.Sqrt(x * x + y * y + z * z), h = (double)angle / 2;
            if (n == 0) throw HTuple.Err(3265, "Rotation axis has no length");
            quat = new HTuple(Math.Cos(h), Math.Sin(h) * x / n, Math.Sin(h) * y / n, Math.Sin(h) * z / n);
        }
        public static void QuatToPose(HTuple quaternion, out HTuple pose)
        {
            double[] q = quaternion.Ds();
            double w = q[0], x = q[1], y = q[2], z = q[3];
            pose = MatrixPose(new[] { 1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y), 0,
                2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x), 0,
                2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y), 0 });
        }
        public static void AffineTransPoint3d(HTuple homMat3D, HTuple px, HTuple py, HTuple pz, out HTuple qx, out HTuple qy, out HTuple qz)
        {
            double[] m = homMat3D.Ds(), x = px.Ds(), y = py.Ds(), z = pz.Ds();
            Func<int, HTuple> row = r => new HTuple(x.Select((v, i) => m[r * 4] * v + m[r * 4 + 1] * y[i] + m[r * 4 + 2] * z[i] + m[r * 4 + 3]).ToArray());
            qx = row(0); qy = row(1); qz = row(2);
        }
        internal static double[] Project(HTuple cam, double x, double y, double z)
        {
            // Only "area_scan_division" cameras are handled here; HALCON's projection operators
            // also accept its other camera types, such as the polynomial model.
            if (cam.S(0) != "area_scan_division") throw HTuple.Err(9300, "Camera type not supported: " + cam.S(0));
            if (z <= 0) return new[] { double.NaN, double.NaN };
            double f = cam.D(1), kappa = cam.D(2), u = f * x / z, v = f * y / z;
            double r2 = 4 * kappa * (u * u + v * v), k = r2 < 1 ? 2 / (1 + Math.Sqrt(1 - r2)) : double.NaN;
            return new[] { v * k / cam.D(4) + cam.D(6), u * k / cam.D(3) + cam.D(5) };
        }
        public static void Project3dPoint(HTuple x, HTuple y, HTuple z, HTuple cameraParam, out HTuple row, out HTuple column)
        {
            double[][] p = x.Ds().Select((v, i) => Project(cameraParam, v, y.D(i), z.D(i))).ToArray();
            row = new HTuple(p.Select(q => q[0]).ToArray());
            column = new HTuple(p.Select(q => q[1]).ToArray());
        }

        // 3D object models and scenes
        static HObjectModel3D Model(HTuple t, int i = 0) { return (HObjectModel3D)t.At(i); }
        public static void GetObjectModel3dParams(HTuple objectModel3D, HTuple genParamName, out HTuple genParamValue)
        {
            genParamValue = Model(objectModel3D).Param(genParamName.S(0));
        }
        public static void ProjectObjectModel3d(out HObject modelContours, HTuple objectModel3D, HTuple cameraParam,
            HTuple pose, HTuple genParamName, HTuple genParamValue)
        {
            // genParamName and genParamValue are ignored, and each point becomes a one-point
            // contour; HALCON reads its projection settings from those parameters.
            modelContours = Model(objectModel3D).Project(cameraParam, pose);
        }
        public static void CreateScene3d(out HTuple scene3D) { scene3D = new HTuple(new HScene3D()); }
        /// <summary>
        /// Does nothing here; HALCON frees the scene handle.
        /// </summary>
        public static void ClearScene3d(HTuple scene3D) { }
        static HScene3D Scene(HTuple t) { return (HScene3D)t.Single; }
        public static void AddScene3dCamera(HTuple scene3D, HTuple cameraParam, out HTuple cameraIndex)
        {
            Scene(scene3D).Cameras.Add(cameraParam);
            cameraIndex = Scene(scene3D).Cameras.Count - 1;
        }
        public static void AddScene3dInstance(HTuple scene3D, HTuple objectModel3D, HTuple pose, out HTuple instanceIndex)
        {
            var s = Scene(scene3D);
            instanceIndex = new HTuple();
            for (int i = 0; i < objectModel3D.Length; i++)
            {
                s.Instances.Add((objectModel3D.TupleSelect(i), pose.TupleSelectRange(i * 7, i * 7 + 6)));
                instanceIndex = instanceIndex.TupleConcat(s.Instances.Count - 1);
            }
        }
        public static void SetScene3dInstancePose(HTuple scene3D, HTuple instanceIndex, HTuple pose)
        {
            var s = Scene(scene3D);
            for (int i = 0; i < instanceIndex.Length; i++)
                s.Instances[(int)instanceIndex.L(i)] = (s.Instances[(int)instanceIndex.L(i)].model, pose.TupleSelectRange(i * 7, i * 7 + 6));
        }
        public static void SetScene3dInstanceParam(HTuple scene3D, HTuple instanceIndex, HTuple genParamName, HTuple genParamValue)
        {
            for (int i = 0; i < instanceIndex.Length; i++)
                Scene(scene3D).InstanceParams[(instanceIndex.L(i), genParamName.S(0))] = genParamValue;
        }
        public static void DisplayScene3d(HTuple windowHandle, HTuple scene3D, HTuple cameraIndex)
        {
            // Always fails in this stub, so every call reports error 5185; HALCON renders the
            // scene into the window.
            throw HTuple.Err(5185, "No OpenGL support available");
        }

        // Iconic objects
        public static void GenEmptyObj(out HObject emptyObject) { emptyObject = new HObject(); }
        public static void ConcatObj(HObject objects1, HObject objects2, out HObject objectsConcat)
        {
            // Only contours are joined: a first argument that is not an HXLDCont adds nothing, and
            // a second one that is not makes the cast throw InvalidCastException; HALCON's
            // ConcatObj joins any iconic objects.
            var x = objects1 as HXLDCont;
            objectsConcat = new HXLDCont((x == null ? new double[0][][] : x.Contours.ToArray()).Concat(((HXLDCont)objects2).Contours));
        }
        public static void CountChannels(HObject multiChannelImage, out HTuple channels) { channels = ((HImage)multiChannelImage).CountChannels(); }
        public static void WriteImage(HObject image, HTuple format, HTuple fillColor, HTuple fileName)
        {
            ((HImage)image).WriteImage(format.S(0), (int)fillColor, fileName.S(0));
        }
        public static void GenCrossContourXld(out HObject cross, HTuple row, HTuple column, HTuple size, HTuple angle)
        {
            var x = new HXLDCont();
            for (int i = 0; i < row.Length; i++)
            {
                var c = new HXLDCont();
                c.GenCrossContourXld(row.D(i), column.D(i), size.D(size.Length == 1 ? 0 : i), angle.D(0));
                x.Contours.AddRange(c.Contours);
            }
            cross = x;
        }
        public static void GenEllipseContourXld(out HObject contEllipse, HTuple row, HTuple column, HTuple phi, HTuple radius1,
            HTuple radius2, HTuple startPhi, HTuple endPhi, HTuple pointOrder, HTuple resolution)
        {
            // pointOrder is never read here; HALCON uses it to choose the direction in which the
            // ellipse points run.
            double r1 = (double)radius1, r2 = (double)radius2, a0 = (double)startPhi, a1 = (double)endPhi, p = (double)phi;
            int n = Math.Max(8, Math.Min(2000, (int)(Math.Abs(a1 - a0) * Math.Max(r1, r2) / Math.Max(0.1, (double)resolution))));
            contEllipse = new HXLDCont(new[] { Enumerable.Range(0, n + 1).Select(k =>
            {
                double t = a0 + (a1 - a0) * k / n, x = r1 * Math.Cos(t), y = r2 * Math.Sin(t);
                return new[] { (double)row - x * Math.Sin(p) - y * Math.Cos(p), (double)column + x * Math.Cos(p) - y * Math.Sin(p) };
            }).ToArray() });
        }

        // Window
        public static void ClearWindow(HTuple windowHandle) { Win(windowHandle).ClearWindow(); }
        public static void DispImage(HObject image, HTuple windowHandle) { Win(windowHandle).DispImage((HImage)image); }
        public static void DispColor(HObject colorImage, HTuple windowHandle) { Win(windowHandle).DispColor((HImage)colorImage); }
        public static void DispXld(HObject xld, HTuple windowHandle) { Win(windowHandle).DispXld((HXLDCont)xld); }
        public static void DispObj(HObject obj, HTuple windowHandle) { Win(windowHandle).DispObj(obj); }
        public static void SetColor(HTuple windowHandle, HTuple color) { Win(windowHandle).SetColor(color.S(0)); }
        public static void SetDraw(HTuple windowHandle, HTuple mode) { Win(windowHandle).SetDraw(mode.S(0)); }
        public static void SetLineWidth(HTuple windowHandle, HTuple width) { Win(windowHandle).SetLineWidth((double)width); }
        public static void QueryColor(HTuple windowHandle, out HTuple colors) { colors = Win(windowHandle).QueryColor(); }
        public static void SetTposition(HTuple windowHandle, HTuple row, HTuple column) { Win(windowHandle).SetTposition((double)row, (double)column); }
        public static void WriteString(HTuple windowHandle, HTuple str) { Win(windowHandle).WriteString(str.S(0)); }
        public static void GetStringExtents(HTuple windowHandle, HTuple values, out HTuple ascent, out HTuple descent, out HTuple width, out HTuple height)
        {
            int a, d, w, h;
            Win(windowHandle).GetStringExtents(values.S(0), out a, out d, out w, out h);
            ascent = a; descent = d; width = w; height = h;
        }
        public static void GetPart(HTuple windowHandle, out HTuple row1, out HTuple column1, out HTuple row2, out HTuple column2)
        {
            int r1, c1, r2, c2;
            Win(windowHandle).GetPart(out r1, out c1, out r2, out c2);
            row1 = r1; column1 = c1; row2 = r2; column2 = c2;
        }
        public static void SetPart(HTuple windowHandle, HTuple row1, HTuple column1, HTuple row2, HTuple column2)
        {
            Win(windowHandle).SetPart((int)row1, (int)column1, (int)row2, (int)column2);
        }
        public static void GetWindowExtents(HTuple windowHandle, out HTuple row, out HTuple column, out HTuple width, out HTuple height)
        {
            int r, c, w, h;
            Win(windowHandle).GetWindowExtents(out r, out c, out w, out h);
            row = r; column = c; width = w; height = h;
        }
        public static void GetMpositionSubPix(HTuple windowHandle, out HTuple row, out HTuple column, out HTuple button)
        {
            double r, c;
            int b;
            Win(windowHandle).GetMpositionSubPix(out r, out c, out b);
            row = r; column = c; button = b;
        }
    }
}
