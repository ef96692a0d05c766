/*
 * Chooses how many threads to use from the processor count, holding more processors back as the
 * count grows.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public static class Multithreading
    {
        /// <summary>
        /// Each later check overrides the earlier one. The result is 1 for up to 2 processors,
        /// count-1 for 3 to 5, count-2 for 6 to 15, count-3 for 16 to 23, and count-4 from 24 up.
        /// For example, 8 gives 6 and 32 gives 28.
        /// </summary>
        public static int GetNumProcsToUseForMultiThreadOp()
        {
            int iResult = 1;

            if (System.Environment.ProcessorCount > 2) // 3 procs and up
            {
                iResult = System.Environment.ProcessorCount - 1;

            }

            if (System.Environment.ProcessorCount >= 6) // 6 procs and up
            {
                iResult = System.Environment.ProcessorCount - 2;

            }

            if (System.Environment.ProcessorCount >= 16) // 16 procs and up
            {
                iResult = System.Environment.ProcessorCount - 3;

            }

            if (System.Environment.ProcessorCount >= 24) // 24 procs and up
            {
                iResult = System.Environment.ProcessorCount - 4;

            }

            return iResult;
        }


        /// <summary>
        /// Keeps one processor free once there are at least three: 2 gives 1 and 4 gives 3.
        /// </summary>
        public static int GetNumProcsToUseForSearch()
        {
            int cpus = System.Environment.ProcessorCount;

            if (cpus < 3)
            {
                return 1;
            }
            else
            {
                return cpus - 1;
            }
        }
    }
}
