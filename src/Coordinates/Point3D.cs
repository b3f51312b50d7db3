/*
 * Holds an integer position as three public fields, X, Y and Z.
 */
namespace Coordinates
{
    internal struct Point3D
    {
        public int X;
        public int Y;
        public int Z;
    }
}
