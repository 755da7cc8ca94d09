// Stand-in for the native vision library beneath Delta: the shape sorter (dmvtShapeSorter*). Its
// param block holds a copy of each registered shape finder's param block, its model the finders'
// trained models at the same indices. A run finds each model with its own param block (the search
// of Module1.ShapeFinder.cs), tags each hit with the model's index, keeps of hits closer than
// ObjectDistance the best scored, and sorts them all by the sort criterion.
using System.Collections.Generic;
using System.IO;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtShapeSorterParamCreate() => Handle.New(new ShapeSorterParam());

        /// <summary>
        /// Appends a copy of the shape finder param block finder to param.
        /// </summary>
        public static int dmvtShapeSorterParamAdd(void* finder, void* param)
        {
            RsfParam p = Handle.Get<RsfParam>(finder);
            return p == null ? 0 : Handle.With<ShapeSorterParam>(param, s => s.Finders.Add(p.Copy()));
        }

        public static int dmvtShapeSorterParamDelete(int idx, void* param)
        {
            ShapeSorterParam s = Handle.Get<ShapeSorterParam>(param);
            if (s == null || idx < 0 || idx >= s.Finders.Count)
                return 0;
            s.Finders.RemoveAt(idx);
            return 1;
        }

        public static int dmvtShapeSorterParamGetListNum(void* param) => Handle.Get<ShapeSorterParam>(param)?.Finders.Count ?? 0;

        public static int dmvtShapeSorterParamSetSortCriteria(void* param, en_DMVT_RSF_SORTING_CRITERIA value) =>
            Handle.With<ShapeSorterParam>(param, s => s.Sort = (int)value);

        public static en_DMVT_RSF_SORTING_CRITERIA dmvtShapeSorterParamGetSortCriteria(void* param) =>
            (en_DMVT_RSF_SORTING_CRITERIA)(Handle.Get<ShapeSorterParam>(param)?.Sort ?? 0);

        public static int dmvtShapeSorterParamSetObjectDistance(void* param, int value) => Handle.With<ShapeSorterParam>(param, s => s.ObjectDistance = value);

        public static int dmvtShapeSorterParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtShapeSorterParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtShapeSorterParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtShapeSorterParamFree(void* param) => Handle.Free(param);

        public static void* dmvtShapeSorterModelCreate() => Handle.New(new ShapeSorterModel());

        /// <summary>
        /// Task 0 (ADD) inserts the trained shape finder model finder at idx; task 1 (DELETE) removes
        /// the model at idx.
        /// </summary>
        public static int dmvtShapeSorterModelModify(void* model, int idx, int task, void* finder)
        {
            ShapeSorterModel s = Handle.Get<ShapeSorterModel>(model);
            RsfModel m = Handle.Get<RsfModel>(finder);
            if (s == null || idx < 0 || idx > s.Models.Count - task || (task == 0 && m == null) || (task != 0 && task != 1))
                return 0;
            if (task == 0)
                s.Models.Insert(idx, m);
            else
                s.Models.RemoveAt(idx);
            return 1;
        }

        public static int dmvtShapeSorterModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtShapeSorterModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        public static void* dmvtShapeSorterModelDeSerializing(int len, sbyte* buf) => FromBytes(new ShapeSorterModel(), len, buf);

        public static void dmvtShapeSorterModelFree(void* model) => Handle.Free(model);

        public static void* dmvtShapeSorterOutputCreate() => Handle.New(new RsfOutput());

        public static int dmvtRunShapeSorter(void* img, void* mask, void* bbox, void* param, void* model, void* output)
        {
            ShapeSorterParam p = Handle.Get<ShapeSorterParam>(param);
            ShapeSorterModel m = Handle.Get<ShapeSorterModel>(model);
            return RsfOutput.Run(img, mask, bbox, output, (image, region) =>
            {
                if (p == null || m == null || m.Models.Count == 0 || m.Models.Count != p.Finders.Count)
                    return null;
                var hits = new List<RsfHit>();
                for (int i = 0; i < m.Models.Count; i++)
                {
                    List<RsfHit> found = RsfSearch.Find(image, region, p.Finders[i], m.Models[i], i);
                    if (found == null)
                        return null;
                    hits.AddRange(found);
                }
                return RsfSearch.Sort(RsfSearch.Keep(hits, p.ObjectDistance, 1, 1, 1, int.MaxValue), p.Sort);
            });
        }

        public static int dmvtShapeSorterOutputGetNum(void* output) => dmvtRSFOutputGetNum(output);

        public static int dmvtShapeSorterOutputGetElem(void* output, int idx, ref float x, ref float y, ref float angle, ref float scale,
            ref float scale_x, ref float scale_y, ref float score, ref float dist, ref float model_id, ref float ox, ref float oy)
        {
            RsfHit hit = RsfOutput.Hit(output, idx);
            if (hit == null)
                return 0;
            x = hit.X;
            y = hit.Y;
            angle = hit.Angle;
            scale = scale_x = scale_y = 1;
            score = hit.Score;
            dist = hit.Dist;
            model_id = hit.Model;
            ox = hit.OriX;
            oy = hit.OriY;
            return 1;
        }

        public static void dmvtShapeSorterOutputFree(void* output) => Handle.Free(output);
    }

    internal sealed class ShapeSorterParam : ParamBlock
    {
        internal readonly List<RsfParam> Finders = new List<RsfParam>();
        internal int Sort, ObjectDistance = 10;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Sort);
            writer.Write(ObjectDistance);
            writer.Write(Finders.Count);
            Finders.ForEach(f => f.Save(writer));
        }

        protected override void Read(BinaryReader reader)
        {
            Sort = reader.ReadInt32();
            ObjectDistance = reader.ReadInt32();
            Finders.Clear();
            for (int count = reader.ReadInt32(); Finders.Count < count;)
            {
                var finder = new RsfParam();
                finder.Load(reader);
                Finders.Add(finder);
            }
        }
    }

    internal sealed class ShapeSorterModel : ParamBlock
    {
        internal readonly List<RsfModel> Models = new List<RsfModel>();

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Models.Count);
            Models.ForEach(m => m.Save(writer));
        }

        protected override void Read(BinaryReader reader)
        {
            Models.Clear();
            for (int count = reader.ReadInt32(); Models.Count < count;)
            {
                var model = new RsfModel();
                model.Load(reader);
                Models.Add(model);
            }
        }
    }
}
