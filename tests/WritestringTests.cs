/*
 * Checks Writestring's camera helpers and trackball maths. Named camera parameters are read and
 * set, and unknown names, a zero focus, focus on a telecentric camera and any focus on a line-scan
 * camera all throw. Trackball turns must give unit quaternions, and points must project onto the
 * sphere or onto the flat or curved sheet outside it.
 */
using System;
using System.Linq;
using HalconDotNet;
using VisionWindow;
using Xunit;

namespace ALRINO.VisionWindow.Tests
{
    public class WritestringTests
    {
        static HTuple Cam(string type = "area_scan_division")
        {
            // Builds focus 0.06, kappa 0, 8.5e-6 pixel size, centre (320, 240) and a 640 by 480
            // image, then overwrites the camera type at index 0.
            HTuple cam;
            Writestring.gen_cam_par_area_scan_division(0.06, 0, 8.5e-6, 8.5e-6, 320, 240, 640, 480, out cam);
            cam[0] = type;
            return cam;
        }

        [Fact]
        public void CameraParametersAreReadAndSetByName()
        {
            HTuple value, cam;
            Writestring.get_cam_par_data(Cam(), new HTuple("camera_type").TupleConcat("focus", "image_height"), out value);
            Assert.Equal("[area_scan_division,0.06,480]", value.ToString());
            Writestring.set_cam_par_data(Cam(), "image_width", 800, out cam);
            // The image width sits at index 7.
            Assert.Equal(800, (int)cam[7]);
            Assert.Throws<HalconException>(() => Writestring.set_cam_par_data(Cam(), "zoom", 1, out cam));
            Assert.Throws<HalconException>(() => Writestring.set_cam_par_data(Cam(), "focus", 0.0, out cam));
            Assert.Throws<HalconException>(() => Writestring.set_cam_par_data(Cam("area_scan_telecentric_division"), "focus", 0.1, out cam));
            Assert.Throws<HalconException>(() => Writestring.get_cam_par_data(Cam("line_scan"), "focus", out value));
        }

        [Fact]
        public void TrackballGivesUnitQuaternions()
        {
            HTuple q;
            Writestring.trackball(0.1, 0.2, 0.1, 0.2, "shoemake", 1.0, 1.0, out q);
            // The same start and end point give the identity turn [1, 0, 0, 0].
            Assert.Equal("[1,0,0,0]", q.ToString());
            foreach (string kind in new[] { "shoemake", "bell" })
            {
                Writestring.trackball(0, 0, 0.9, 0.5, kind, 1.0, 1.0, out q);
                double[] v = Enumerable.Range(0, 4).Select(i => (double)q[i]).ToArray();
                // Both kinds must give a quaternion of length 1 that turns by a real amount, so
                // its first entry is below 0.99.
                Assert.Equal(1, v.Sum(x => x * x), 9);
                Assert.True(v[0] < 0.99);
            }
        }

        [Fact]
        public void TrackballProjectionIsSphereInsideAndSheetOutside()
        {
            HTuple v;
            Writestring.project_point_on_trackball(0.6, 0, "shoemake", 1.0, out v);
            // Inside radius 1 the point lies on the sphere: z = sqrt(1 - 0.6²) = 0.8.
            Assert.Equal(0.8, (double)v[2], 9);
            Writestring.project_point_on_trackball(2, 0, "shoemake", 1.0, out v);
            Assert.Equal(0, (double)v[2]);
            Writestring.project_point_on_trackball(2, 0, "bell", 1.0, out v);
            // Outside the sphere, shoemake gives z 0, while bell gives the sheet 1² / (2 * 2) =
            // 0.25.
            Assert.Equal(0.25, (double)v[2], 9);
        }
    }
}
