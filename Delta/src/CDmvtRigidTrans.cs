using System;
using System.Drawing;

namespace Delta
{
    /// <summary>
    /// A rigid move in the image plane: a point p maps to R(angle)(p - c) + c + (dx, dy), with c the
    /// rotate centre and the angle in degrees. The ROI centre only travels with the move, as the
    /// reference point of a DIFFERENCE_SRC move. Holds no native resources.
    /// </summary>
    [Serializable]
    public class CDmvtRigidTrans : IDisposable
    {
        private DMVT_REF_MODE mMode;
        private float mDx;
        private float mDy;
        private float mAngle;
        private float mRotateCx;
        private float mRotateCy;
        private float mRoiCx;
        private float mRoiCy;

        /// <summary>
        /// The identity: SAME_SRC with no offset, no angle and both centres at (0, 0).
        /// </summary>
        public CDmvtRigidTrans()
        {
        }

        public CDmvtRigidTrans(DMVT_REF_MODE mode, float dx, float dy, float angle, float rotate_cx, float rotate_cy, float roi_cx, float roi_cy)
        {
            mMode = mode;
            mDx = dx;
            mDy = dy;
            mAngle = angle;
            mRotateCx = rotate_cx;
            mRotateCy = rotate_cy;
            mRoiCx = roi_cx;
            mRoiCy = roi_cy;
        }

        /// <summary>
        /// (cx, cy) becomes both the rotate centre and the ROI centre.
        /// </summary>
        public void SetRefSource(DMVT_REF_MODE mode, float dx, float dy, float angle, float cx, float cy)
        {
            mMode = mode;
            mDx = dx;
            mDy = dy;
            mAngle = angle;
            mRotateCx = mRoiCx = cx;
            mRotateCy = mRoiCy = cy;
        }

        public DMVT_REF_MODE GetReferenceMode()
        {
            return mMode;
        }

        public void GetOffset(out float dx, out float dy, out float angle)
        {
            dx = mDx;
            dy = mDy;
            angle = mAngle;
        }

        public void GetRotateCenter(out float x, out float y)
        {
            x = mRotateCx;
            y = mRotateCy;
        }

        public void GetRoiCenter(out float x, out float y)
        {
            x = mRoiCx;
            y = mRoiCy;
        }

        internal void CopyTo(CDmvtRigidTrans dst)
        {
            dst.mMode = mMode;
            dst.mDx = mDx;
            dst.mDy = mDy;
            dst.mAngle = mAngle;
            dst.mRotateCx = mRotateCx;
            dst.mRotateCy = mRotateCy;
            dst.mRoiCx = mRoiCx;
            dst.mRoiCy = mRoiCy;
        }

        internal PointF Map(float x, float y)
        {
            return Rotate(x - mRotateCx, y - mRotateCy, mAngle, mRotateCx + mDx, mRotateCy + mDy);
        }

        /// <summary>
        /// The point that maps to (x, y).
        /// </summary>
        internal PointF Unmap(float x, float y)
        {
            return Rotate(x - mRotateCx - mDx, y - mRotateCy - mDy, -mAngle, mRotateCx, mRotateCy);
        }

        /// <summary>
        /// (x, y) turned by angle degrees about the origin, then moved to (ox, oy); rounded to 1e-4 so
        /// that points on a shape's edge stay on it after quarter turns.
        /// </summary>
        internal static PointF Rotate(double x, double y, double angle, double ox, double oy)
        {
            double rad = angle * Math.PI / 180.0, cos = Math.Cos(rad), sin = Math.Sin(rad);
            return new PointF((float)Math.Round(x * cos - y * sin + ox, 4), (float)Math.Round(x * sin + y * cos + oy, 4));
        }

        public void Dispose()
        {
        }
    }
}
