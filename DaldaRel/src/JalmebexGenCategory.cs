using System.Collections.Generic;

namespace DaldaRel
{
    public class JalmebexGenCategory : ParameterBase, IGenCategory
    {
        private Dictionary<string, IGenCategory> categories;
        private Dictionary<string, IParameter> parameters;

        unsafe private Jalmebex.GenICam.JalmebexGenCategory* ptr;

        public unsafe JalmebexGenCategory(Jalmebex.GenICam.JalmebexGenCategory* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
        }

        /// <summary>
        /// Returns the categories directly under this one
        /// </summary>
        public IReadOnlyDictionary<string, IGenCategory> Categories
        {
            get { Link(); return categories; }
        }

        /// <summary>
        /// Returns the parameters directly under this category, categories left out
        /// </summary>
        public IReadOnlyDictionary<string, IParameter> Parameters
        {
            get { Link(); return parameters; }
        }

        /// <summary>
        /// The children are looked up in the collection on first use, when all its nodes exist.
        /// </summary>
        private unsafe void Link()
        {
            if (parameters != null) return;
            var subcategories = new Dictionary<string, IGenCategory>();
            var children = new Dictionary<string, IParameter>();
            long count = GenCollection.JalmebexGenCategory_CountGet(ptr);
            for (long i = 0; i < count; i++)
            {
                var child = Collection[new string(GenCollection.IGenParameter_NameGet(GenCollection.JalmebexGenCategory_NodeGet(ptr, i)))];
                if (child is IGenCategory category) subcategories.Add(category.Name, category);
                else children.Add(child.Name, child);
            }
            categories = subcategories;
            parameters = children;
        }
    }
}
