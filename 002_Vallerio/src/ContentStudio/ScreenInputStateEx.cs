/*
 * Treats an int as a bit set of ScreenInputState flags, with each flag cast to int as its mask.
 */
namespace ContentStudio
{
    public static class ScreenInputStateEx
    {
        public static int Merge(this int value, params ScreenInputState[] states)
        {
            foreach (ScreenInputState state in states)
            {
                value |= state.ToInt();
            }
            return value;
        }

        public static int Revert(this int value, params ScreenInputState[] states)
        {
            foreach (ScreenInputState state in states)
            {
                value &= ~state.ToInt();
            }
            return value;
        }

        /// <summary>
        /// The first mergeCount states are set and the rest are cleared, in array order. For
        /// example, Complex(v, 1, Drag, Press) sets Drag and then clears Press.
        /// </summary>
        public static int Complex(this int value, int mergeCount, params ScreenInputState[] mergeAndRevertStates)
        {
            for (int i = 0; i < mergeAndRevertStates.Length; i++)
            {
                int flag = mergeAndRevertStates[i].ToInt();
                value = i < mergeCount ? value | flag : value & ~flag;
            }
            return value;
        }

        /// <summary>
        /// Returns true when any one of the given flags is set, not all of them. A null or empty
        /// list leaves mask at 0, so the result is false.
        /// </summary>
        public static bool IsValid(this int status, params ScreenInputState[] states)
        {
            int mask = 0;
            if (states != null)
            {
                foreach (ScreenInputState state in states)
                {
                    mask |= state.ToInt();
                }
            }
            return (status & mask) != 0;
        }

        private static int ToInt(this ScreenInputState state)
        {
            return (int)state;
        }
    }
}
