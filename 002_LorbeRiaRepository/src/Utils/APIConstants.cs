/*
 * Supplies fixed integer codes for ledger posting types and for posting legs. Each code is a
 * static get-only property that returns the same literal on every call, so callers read it like a
 * constant and no state is kept.
 */
namespace LorbeRia.Repository.Utils
{
    public static class APIConstants
    {
        /// <summary>
        /// Four codes, 1 to 4, each pairing a source and a destination, each being either GL or
        /// customer.
        /// </summary>
        public static class PostingType
        {
            public static int GLToGL
            {
                get
                {
                    return 1;
                }
            }

            public static int GLToCustomer
            {
                get
                {
                    return 2;
                }
            }

            public static int CustomerToCustomer
            {
                get
                {
                    return 3;
                }
            }

            public static int CustomerToGL
            {
                get
                {
                    return 4;
                }
            }
        }

        /// <summary>
        /// Credit is 1 and Debit is 2. These values overlap PostingType's codes, so a bare 1 only
        /// has meaning alongside the class it came from.
        /// </summary>
        public static class PostLegType
        {
            public static int Credit
            {
                get
                {
                    return 1;
                }
            }

            public static int Debit
            {
                get
                {
                    return 2;
                }
            }
        }
    }
}
