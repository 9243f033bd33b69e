// Stand-in for the "OpenCV for Unity" plugin (namespace OpenCV), with only the members the
// follow-me screen calls. Each call hands the work on to OpenCvSharp (OpenCvSharp4 with its
// linux-x64 runtime, which needs Debian's libgtk-3-0 at run time; no Arm runtime is served).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OpenCV
{
    /// <summary>A 2D point with double coordinates.</summary>
    public class Point
    {
        public double x;
        public double y;

        public Point()
        {
        }

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>Four-channel value, e.g. an RGBA colour.</summary>
    public class Scalar
    {
        public double[] val;

        public Scalar(double v0, double v1, double v2, double v3)
        {
            val = new double[] { v0, v1, v2, v3 };
        }
    }

    /// <summary>Element types of a Mat, as OpenCV numbers them.</summary>
    public static class CvType
    {
        public static readonly int CV_8UC4 = (int)OpenCvSharp.MatType.CV_8UC4;
    }

    /// <summary>An image or matrix held by OpenCvSharp.</summary>
    public class Mat : IDisposable
    {
        internal OpenCvSharp.Mat m_Mat;

        public Mat()
        {
            m_Mat = new OpenCvSharp.Mat();
        }

        public Mat(int rows, int cols, int type)
        {
            m_Mat = new OpenCvSharp.Mat(rows, cols, type);
        }

        public int rows()
        {
            return m_Mat.Rows;
        }

        public bool empty()
        {
            return m_Mat.Empty();
        }

        public void copyTo(Mat m)
        {
            m_Mat.CopyTo(m.m_Mat);
        }

        public void Dispose()
        {
            m_Mat.Dispose();
        }
    }

    /// <summary>A column of integer points (CV_32SC2).</summary>
    public class MatOfPoint : Mat
    {
        public MatOfPoint() : base(0, 1, (int)OpenCvSharp.MatType.CV_32SC2)
        {
        }

        public Point[] toArray()
        {
            OpenCvSharp.Point[] pts = new OpenCvSharp.Point[0];
            if (!m_Mat.Empty())
                m_Mat.GetArray(out pts);
            Point[] result = new Point[pts.Length];
            for (int i = 0; i < pts.Length; i++)
                result[i] = new Point(pts[i].X, pts[i].Y);
            return result;
        }
    }

    /// <summary>A column of float points (CV_32FC2).</summary>
    public class MatOfPoint2f : Mat
    {
        public MatOfPoint2f() : base(0, 1, (int)OpenCvSharp.MatType.CV_32FC2)
        {
        }

        public void fromArray(params Point[] a)
        {
            m_Mat.Dispose();
            m_Mat = new OpenCvSharp.Mat(a.Length, 1, OpenCvSharp.MatType.CV_32FC2);
            OpenCvSharp.Point2f[] pts = new OpenCvSharp.Point2f[a.Length];
            for (int i = 0; i < a.Length; i++)
                pts[i] = new OpenCvSharp.Point2f((float)a[i].x, (float)a[i].y);
            if (a.Length > 0)
                m_Mat.SetArray(pts);
        }

        public List<Point> toList()
        {
            List<Point> list = new List<Point>();
            if (m_Mat.Empty())
                return list;
            OpenCvSharp.Point2f[] pts;
            m_Mat.GetArray(out pts);
            foreach (OpenCvSharp.Point2f p in pts)
                list.Add(new Point(p.X, p.Y));
            return list;
        }
    }

    /// <summary>A column of bytes (CV_8UC1), e.g. the status of tracked points.</summary>
    public class MatOfByte : Mat
    {
        public MatOfByte() : base(0, 1, (int)OpenCvSharp.MatType.CV_8UC1)
        {
        }

        public List<byte> toList()
        {
            List<byte> list = new List<byte>();
            if (m_Mat.Empty())
                return list;
            byte[] data;
            m_Mat.GetArray(out data);
            list.AddRange(data);
            return list;
        }
    }

    /// <summary>A column of floats (CV_32FC1), e.g. the error of tracked points.</summary>
    public class MatOfFloat : Mat
    {
        public MatOfFloat() : base(0, 1, (int)OpenCvSharp.MatType.CV_32FC1)
        {
        }
    }

    /// <summary>Core array operations.</summary>
    public static class OpenCVCore
    {
        // flipCode 0 flips around the x axis, positive around the y axis, negative around both.
        public static void flip(Mat src, Mat dst, int flipCode)
        {
            OpenCvSharp.Cv2.Flip(src.m_Mat, dst.m_Mat, (OpenCvSharp.FlipMode)flipCode);
        }
    }

    /// <summary>Image processing.</summary>
    public static class Imgproc
    {
        public static readonly int COLOR_RGBA2GRAY = (int)OpenCvSharp.ColorConversionCodes.RGBA2GRAY;

        public static void cvtColor(Mat src, Mat dst, int code)
        {
            OpenCvSharp.Cv2.CvtColor(src.m_Mat, dst.m_Mat, (OpenCvSharp.ColorConversionCodes)code);
        }

        // Strong corners of a gray image, rounded to integer points.
        public static void goodFeaturesToTrack(Mat image, MatOfPoint corners, int maxCorners, double qualityLevel, double minDistance)
        {
            OpenCvSharp.Point2f[] found = OpenCvSharp.Cv2.GoodFeaturesToTrack(image.m_Mat, maxCorners, qualityLevel, minDistance, null, 3, false, 0.04);
            corners.m_Mat.Dispose();
            corners.m_Mat = new OpenCvSharp.Mat(found.Length, 1, OpenCvSharp.MatType.CV_32SC2);
            if (found.Length == 0)
                return;
            OpenCvSharp.Point[] pts = new OpenCvSharp.Point[found.Length];
            for (int i = 0; i < found.Length; i++)
                pts[i] = new OpenCvSharp.Point((int)Math.Round(found[i].X), (int)Math.Round(found[i].Y));
            corners.m_Mat.SetArray(pts);
        }
    }

    /// <summary>Motion analysis.</summary>
    public static class Video
    {
        // Sparse Lucas-Kanade optical flow with a pyramid, default window and levels.
        public static void calcOpticalFlowPyrLK(Mat prevImg, Mat nextImg, MatOfPoint2f prevPts, MatOfPoint2f nextPts, MatOfByte status, MatOfFloat err)
        {
            OpenCvSharp.Cv2.CalcOpticalFlowPyrLK(prevImg.m_Mat, nextImg.m_Mat, prevPts.m_Mat, nextPts.m_Mat, status.m_Mat, err.m_Mat);
        }
    }

    /// <summary>Moves pictures between the engine and OpenCV.</summary>
    public static class OpencvUtils
    {
        // Copies the camera picture into an RGBA Mat of the same size. The engine's pixel rows run
        // bottom to top, a Mat's top to bottom, so the rows are turned over on the way.
        public static void webCamTextureToMat(WebCamTexture webCamTexture, Mat mat, Color32[] colors)
        {
            int width = webCamTexture.width;
            int height = webCamTexture.height;
            colors = webCamTexture.GetPixels32(colors);
            if (mat.m_Mat.Rows != height || mat.m_Mat.Cols != width || mat.m_Mat.Type() != OpenCvSharp.MatType.CV_8UC4)
                mat.m_Mat.Create(height, width, OpenCvSharp.MatType.CV_8UC4);
            OpenCvSharp.Vec4b[] data = new OpenCvSharp.Vec4b[width * height];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width;
                int dst = y * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = colors[src + x];
                    data[dst + x] = new OpenCvSharp.Vec4b(c.r, c.g, c.b, c.a);
                }
            }
            mat.m_Mat.SetArray(data);
        }
    }
}
