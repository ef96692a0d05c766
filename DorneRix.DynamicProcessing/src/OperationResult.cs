/*
 * Carries the outcome of a run: a success flag, an error, a result object and a new id stored as
 * long, int or string, whose getters fall back across these stores.
 */
using System;

namespace DorneRix.DynamicProcessing
{
    public class OperationResult
    {
        public bool Success { get; set; }

        public Exception Error { get; set; }

        public object Result { get; set; }

        private long newIdLong;
        public long NewIdLong
        {
            get
            {
                // A positive long wins; otherwise a positive int is widened, so setting only
                // NewIdInt = 7 gives 7.
                if (newIdLong > 0)
                    return newIdLong;
                else
                {
                    if (newIdInt > 0)
                        return newIdInt;
                    else
                        return newIdLong;
                }
            }
             set { newIdLong = value; }
        }
    
        private int newIdInt;
        public int NewIdInt {
            get { return newIdInt; }
            set { newIdInt = value; }
        }

        private string newIdString;
        public string NewIdString
        {
            get {

                // With no string set, a positive long, then a positive int, is returned as text;
                // long 5 and int 9 give "5".
                if (string.IsNullOrEmpty(newIdString))
                {
                    if (newIdLong > 0)
                        return newIdLong.ToString();
                    if (newIdInt > 0)
                        return newIdInt.ToString();
                }

                return newIdString; 
            
            }
             set { newIdString = value; }
        }



    }
}
