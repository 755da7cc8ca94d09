/*
 * Holds a calibrated X and Y position and an angle as three floats, set by the constructor or,
 * inside the assembly, by the internal setters. As a struct it is copied by value on assignment.
 */
using System;



namespace Delta
{
    [Serializable]
    internal struct CoordinateCalibrationOutput
    {
        private float mPosX;
        private float mPosY;
        private float mAngle;

        public CoordinateCalibrationOutput(float x, float y, float angle)
        {
            mPosX = x;
            mPosY = y;
            mAngle = angle;
        }
 
        public float X
        {
            get { return mPosX; }
            internal set { mPosX = value; }
        }

        public float Y
        {
            get { return mPosY; }
            internal set { mPosY = value; }
        }

        public float Angle
        {
            get { return mAngle; }
            internal set { mAngle = value; }
        }
    }
}
