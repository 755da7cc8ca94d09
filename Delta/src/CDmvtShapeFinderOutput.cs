/*
 * Defines two plain serializable result holders that do nothing beyond field access.
 * CDmvtShapeFinderOutput carries one shape match as floats: position, original position, angle,
 * score, scale and distance, all publicly settable. CDmvtContourInfo carries an integer point and
 * an existence flag, and its setters are internal, so only code in this assembly can change them
 * after construction. Both rely on default field serialization, so the private field names and
 * types form part of the stored format.
 */
using System;
using System.Runtime.InteropServices;

namespace Delta
{
    [Serializable]
    public class CDmvtShapeFinderOutput
    {
        private float mPosX;
        private float mPosY;
        private float mAngle;
        private float mScore;
        private float mScale;
        private float mOriPosX;
        private float mOriPosY;
        private float mDistance;

        /// <summary>
        /// The argument order x, y, ox, oy, angle, score, scale, distance differs from the field
        /// order. Callers must therefore pass the original position third and fourth, and the angle
        /// fifth.
        /// </summary>
        public CDmvtShapeFinderOutput(float x, float y, float ox, float oy, float angle, float score, float scale, float distance)
        {
            this.mPosX = x;
            this.mPosY = y;
            this.mAngle = angle;
            this.mScore = score;
            this.mScale = scale;
            this.mOriPosX = ox;
            this.mOriPosY = oy;
            this.mDistance = distance;
        }

        /// <summary>
        /// Every value starts at 0, so a default instance reports a scale of 0 rather than 1.
        /// </summary>
        public CDmvtShapeFinderOutput()
        {
            this.mPosX = 0f;
            this.mPosY = 0f;
            this.mAngle = 0f;
            this.mScore = 0f;
            this.mScale = 0f;
            this.mOriPosX = 0f;
            this.mOriPosY = 0f;
            this.mDistance = 0f;
        }

        public float X
        {
            get
            {
                return this.mPosX;
            }
            set
            {
                this.mPosX = value;
            }
        }

        public float Y
        {
            get
            {
                return this.mPosY;
            }
            set
            {
                this.mPosY = value;
            }
        }

        public float OriX
        {
            get
            {
                return this.mOriPosX;
            }
            set
            {
                this.mOriPosX = value;
            }
        }

        public float OriY
        {
            get
            {
                return this.mOriPosY;
            }
            set
            {
                this.mOriPosY = value;
            }
        }

        public float Angle
        {
            get
            {
                return this.mAngle;
            }
            set
            {
                this.mAngle = value;
            }
        }

        public float Score
        {
            get
            {
                return this.mScore;
            }
            set
            {
                this.mScore = value;
            }
        }

        public float Scale
        {
            get
            {
                return this.mScale;
            }
            set
            {
                this.mScale = value;
            }
        }

        public float Distance
        {
            get
            {
                return this.mDistance;
            }
            set
            {
                this.mDistance = value;
            }
        }
    }

    /// <summary>
    /// The internal setters make X, Y and Exist read-only to other assemblies. Code in this
    /// assembly can still fill an instance after creating it with the parameterless constructor.
    /// </summary>
    [Serializable]
    public class CDmvtContourInfo
    {
        private int mPosX;
        private int mPosY;
        private bool mExist;

        /// <summary>
        /// exist is marshalled as a one-byte bool to match the native side and is stored as Exist.
        /// </summary>
        public CDmvtContourInfo(int x, int y, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool exist)
        {
            this.mPosX = x;
            this.mPosY = y;
            this.mExist = exist;
        }

        /// <summary>
        /// A default instance is the point (0, 0) with Exist set to false.
        /// </summary>
        public CDmvtContourInfo()
        {
            this.mPosX = 0;
            this.mPosY = 0;
            this.mExist = false;
        }

        public int X
        {
            get
            {
                return this.mPosX;
            }
            internal set
            {
                this.mPosX = value;
            }
        }

        public int Y
        {
            get
            {
                return this.mPosY;
            }
            internal set
            {
                this.mPosY = value;
            }
        }

        public bool Exist
        {
            // The getter and setter carry the same one-byte marshaling as the constructor
            // argument, so the flag has the same size on every path.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.mExist;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            internal set
            {
                this.mExist = value;
            }
        }
    }
}
