using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// A region of interest. Coordinates are those of pixel centres; a shape holds the pixels whose
    /// centres it covers, and is drawn into a mask with DrawValue after a rigid move. The base class
    /// covers no pixel.
    /// </summary>
    [Serializable()]
    public class CDmvtRoi : ISerializable, INotifyPropertyChanged, IDisposable
    {
        private byte mDrawValue = 255;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public CDmvtRoi()
        {
        }

        protected CDmvtRoi(SerializationInfo info, StreamingContext context)
        {
            mDrawValue = info.GetByte("DrawValue");
        }

        /// <summary>
        /// The value written into a mask for the pixels of this region; 255 unless set.
        /// </summary>
        public byte DrawValue
        {
            get { return mDrawValue; }
            set { mDrawValue = value; OnPropertyChanged("DrawValue"); }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A rectangle, before any move, that holds every pixel centre the shape covers.
        /// </summary>
        internal virtual RectangleF GetLocalBounds()
        {
            return RectangleF.Empty;
        }

        /// <summary>
        /// Whether the point (x, y), before any move, lies in the shape.
        /// </summary>
        internal virtual bool Contains(float x, float y)
        {
            return false;
        }

        /// <summary>
        /// The square of side 2 r about (cx, cy).
        /// </summary>
        internal static RectangleF Around(float cx, float cy, float r)
        {
            return new RectangleF(cx - r, cy - r, 2 * r, 2 * r);
        }

        /// <summary>
        /// Whether (x, y) lies from inner to outer away from (cx, cy).
        /// </summary>
        internal static bool InRing(float x, float y, float cx, float cy, float inner, float outer)
        {
            float d2 = (x - cx) * (x - cx) + (y - cy) * (y - cy);
            return d2 >= inner * inner && d2 <= outer * outer;
        }

        /// <summary>
        /// Calls visit for each pixel that the shape covers after trans (null for no move).
        /// </summary>
        internal void Rasterize(CDmvtRigidTrans trans, Action<int, int> visit)
        {
            RectangleF local = GetLocalBounds();
            trans = trans ?? new CDmvtRigidTrans();
            float min_x = float.MaxValue, min_y = float.MaxValue, max_x = float.MinValue, max_y = float.MinValue;
            foreach (PointF corner in new[] { new PointF(local.Left, local.Top), new PointF(local.Right, local.Top),
                new PointF(local.Right, local.Bottom), new PointF(local.Left, local.Bottom) })
            {
                PointF p = trans.Map(corner.X, corner.Y);
                min_x = Math.Min(min_x, p.X);
                min_y = Math.Min(min_y, p.Y);
                max_x = Math.Max(max_x, p.X);
                max_y = Math.Max(max_y, p.Y);
            }
            for (int y = (int)Math.Floor(min_y); y <= (int)Math.Ceiling(max_y); y++)
            {
                for (int x = (int)Math.Floor(min_x); x <= (int)Math.Ceiling(max_x); x++)
                {
                    PointF p = trans.Unmap(x, y);
                    if (Contains(p.X, p.Y))
                        visit(x, y);
                }
            }
        }

        /// <summary>
        /// The box of the pixels the shape covers after trans; false when it covers none.
        /// </summary>
        public bool GetBoundaryBox(CDmvtRigidTrans trans, out int x, out int y, out int w, out int h)
        {
            int min_x = int.MaxValue, min_y = int.MaxValue, max_x = int.MinValue, max_y = int.MinValue;
            Rasterize(trans, (px, py) =>
            {
                min_x = Math.Min(min_x, px);
                min_y = Math.Min(min_y, py);
                max_x = Math.Max(max_x, px);
                max_y = Math.Max(max_y, py);
            });
            bool found = max_x >= min_x;
            x = found ? min_x : 0;
            y = found ? min_y : 0;
            w = found ? max_x - min_x + 1 : 0;
            h = found ? max_y - min_y + 1 : 0;
            return found;
        }

        /// <summary>
        /// Writes DrawValue into the pixels of a width x height gray mask that the shape covers after
        /// trans.
        /// </summary>
        internal void Draw(byte[] mask, int width, int height, CDmvtRigidTrans trans)
        {
            byte value = mDrawValue;
            Rasterize(trans, (px, py) =>
            {
                if (px >= 0 && py >= 0 && px < width && py < height)
                    mask[py * width + px] = value;
            });
        }

        /// <summary>
        /// A copy with the same shape and DrawValue, and no listeners.
        /// </summary>
        public CDmvtRoi Clone()
        {
            CDmvtRoi roi = (CDmvtRoi)MemberwiseClone();
            roi.PropertyChanged = null;
            return roi;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("DrawValue", this.DrawValue);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
