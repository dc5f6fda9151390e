/*
 * Nests a hull point type that holds two float coordinates and an integer index, all set once at
 * construction.
 */
namespace TrackGenerator {
    public class HullGenerator {
        /// <summary>
        /// A point of the track's hull.
        /// </summary>
        public class Node {
            public Node(float x, float y, int index) {
                X = x;
                Y = y;
                Index = index;
            }

            public float X { get; }
            public float Y { get; }
            /// <summary>
            /// Index is stored as given, with no range or uniqueness check.
            /// </summary>
            public int Index { get; }
        }
    }
}
