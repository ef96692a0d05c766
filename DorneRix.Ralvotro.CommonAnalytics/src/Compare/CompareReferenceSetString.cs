/*
 * Holds a source and target string and recomputes AreSame on each set using string value equality,
 * so two nulls count as the same. Clear sets both to null but forces AreSame to false.
 */
namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    public class CompareReferenceSetString : CommonTypes.CompareReferenceSet
    {
        private string source;
        public string Source
        {
            get { return source; }
            set
            {
                source = value;
                // The comparison is ordinal and case-sensitive: "Abc" against "abc" gives false.
                if (source == target)
                    this.AreSame = true;
                else
                    this.AreSame = false;
            }
        }
        private string target;
        public string Target
        {
            get { return target; }
            set
            {
                target = value;
                if (source == target)
                    this.AreSame = true;
                else
                    this.AreSame = false;
            }
        }
        public void Clear()
        {
            source = null;
            target = null;
            this.AreSame = false;
        }
    }
}
