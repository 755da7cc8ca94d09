// Stand-in for the native vision library beneath Delta: the skeleton path filter. On the pixels
// of its region it binarises (128 and up is an object), thins the objects to one-pixel skeletons,
// joins the ends of different skeletons that are closer than the link threshold, and drops the
// branches (from an end to a fork) shorter than the distance threshold. Skeleton pixels become 255,
// the others 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtSkeletonPathParamCreate() => Handle.New(new SkeletonPathParam());

        public static int dmvtSkeletonPathParamSetDistThresh(void* param, float value) =>
            value >= 0 ? Handle.With<SkeletonPathParam>(param, p => p.DistThresh = value) : 0;

        public static int dmvtSkeletonPathParamSetLinkThresh(void* param, int value) =>
            value >= 0 ? Handle.With<SkeletonPathParam>(param, p => p.LinkThresh = value) : 0;

        public static int dmvtSkeletonPathParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtSkeletonPathParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtSkeletonPathParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtSkeletonPathParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// The filter runs in place and keeps no output; there is none to free.
        /// </summary>
        public static void dmvtSkeletonPathOutputFree(void* output) => Handle.Free(output);
    }

    internal sealed class SkeletonPathParam : FilterParam
    {
        internal float DistThresh;
        internal int LinkThresh;

        // The eight neighbours clockwise from the one above.
        private static readonly int[] Dx = { 0, 1, 1, 1, 0, -1, -1, -1 }, Dy = { -1, -1, 0, 1, 1, 1, 0, -1 };

        private int width, height;
        private bool[] on;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(DistThresh);
            writer.Write(LinkThresh);
        }

        protected override void Read(BinaryReader reader)
        {
            DistThresh = reader.ReadSingle();
            LinkThresh = reader.ReadInt32();
        }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            width = img.Width;
            height = img.Height;
            on = new bool[width * height];
            foreach (var (x, y) in region.Pixels())
                on[y * width + x] = img[x, y] >= 128;
            Thin();
            Link(region);
            Prune();
            foreach (var (x, y) in region.Pixels())
                for (int c = 0; c < img.Channels; c++)
                    img[x, y, c] = on[y * width + x] ? (byte)255 : (byte)0;
            return true;
        }

        private bool On(int x, int y) => x >= 0 && y >= 0 && x < width && y < height && on[y * width + x];

        private bool[] Around(int i)
        {
            var n = new bool[8];
            for (int k = 0; k < 8; k++)
                n[k] = On(i % width + Dx[k], i / width + Dy[k]);
            return n;
        }

        private int Count(int i) => Around(i).Count(b => b);

        /// <summary>
        /// Zhang and Suen's thinning: the two sub-passes take off the border pixels that keep the
        /// objects connected, until none goes.
        /// </summary>
        private void Thin()
        {
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (int pass = 0; pass < 2; pass++)
                {
                    var drop = new List<int>();
                    for (int i = 0; i < on.Length; i++)
                    {
                        if (!on[i])
                            continue;
                        bool[] n = Around(i);
                        int count = n.Count(b => b), rises = Enumerable.Range(0, 8).Count(k => !n[k] && n[(k + 1) % 8]);
                        bool side = pass == 0 ? !(n[0] && n[2] && n[4]) && !(n[2] && n[4] && n[6]) : !(n[0] && n[2] && n[6]) && !(n[0] && n[4] && n[6]);
                        if (count >= 2 && count <= 6 && rises == 1 && side)
                            drop.Add(i);
                    }
                    foreach (int i in drop)
                        on[i] = false;
                    changed |= drop.Count > 0;
                }
            }
        }

        private List<int> Ends() => Enumerable.Range(0, on.Length).Where(i => on[i] && Count(i) == 1).ToList();

        /// <summary>
        /// Joins the closest pairs of ends first, each end once, only between skeletons not yet
        /// joined, with a straight line drawn on the region's pixels.
        /// </summary>
        private void Link(NativeRegion region)
        {
            List<Component> parts;
            int[] label = Labeller.Label(on, width, height, true, out parts);
            int[] joined = Enumerable.Range(0, parts.Count + 1).ToArray();
            List<int> ends = Ends();
            var used = new HashSet<int>();
            var pairs = from a in ends
                        from b in ends
                        let d = Math.Sqrt(Math.Pow(a % width - b % width, 2) + Math.Pow(a / width - b / width, 2))
                        where a < b && d < LinkThresh
                        orderby d
                        select new { a, b };
            foreach (var pair in pairs)
            {
                int ga = Root(joined, label[pair.a]), gb = Root(joined, label[pair.b]);
                if (ga == gb || used.Contains(pair.a) || used.Contains(pair.b))
                    continue;
                int x0 = pair.a % width, y0 = pair.a / width, dx = pair.b % width - x0, dy = pair.b / width - y0;
                int steps = Math.Max(Math.Abs(dx), Math.Abs(dy));
                for (int s = 0; s <= steps; s++)
                {
                    int x = x0 + (int)Math.Round((double)s * dx / steps), y = y0 + (int)Math.Round((double)s * dy / steps);
                    if (region.Contains(x, y))
                        on[y * width + x] = true;
                }
                used.Add(pair.a);
                used.Add(pair.b);
                joined[ga] = gb;
            }
        }

        private static int Root(int[] joined, int g)
        {
            while (joined[g] != g)
                g = joined[g];
            return g;
        }

        /// <summary>
        /// Follows each end along the skeleton; when it comes to a fork (more than one way on, past
        /// the corners of a stair step) within fewer than DistThresh pixels, that branch goes.
        /// </summary>
        private void Prune()
        {
            Func<int, int, bool> side = (a, b) => Math.Abs(a % width - b % width) + Math.Abs(a / width - b / width) == 1;
            foreach (int end in Ends())
            {
                var path = new List<int> { end };
                while (true)
                {
                    int cur = path[path.Count - 1];
                    bool[] n = Around(cur);
                    List<int> next = Enumerable.Range(0, 8).Where(k => n[k])
                        .Select(k => (cur / width + Dy[k]) * width + cur % width + Dx[k]).Where(i => !path.Contains(i)).ToList();
                    if (next.Count == 2 && side(next[0], next[1]))
                        next = next.Where(i => side(i, cur)).ToList();
                    if (next.Count == 0)
                        break;
                    if (next.Count > 1)
                    {
                        if (path.Count < DistThresh)
                            path.ForEach(i => on[i] = false);
                        break;
                    }
                    path.Add(next[0]);
                }
            }
        }
    }
}
