/*
 * An immutable pair of flags, right or left and back or front, that gives the four facing
 * directions of a human. Flip methods return new values with one or both flags inverted. Equality
 * compares both flags, and the hash packs them into two bits. ToVector maps each combination to an
 * axis vector.
 */
using System;
using UnityEngine;

namespace HumanUtilities
{
    [Serializable]
    public struct Orientation
    {
        private readonly bool _right;
        private readonly bool _back;

        public Orientation(bool right, bool back)
        {
            _right = right;
            _back = back;
        }

        public static readonly Orientation RightBack = new Orientation(true, true);
        public static readonly Orientation RightFront = new Orientation(true, false);
        public static readonly Orientation LeftBack = new Orientation(false, true);
        public static readonly Orientation LeftFront = new Orientation(false, false);


        public bool Right
        {
            get { return _right; }
        }

        public bool Left
        {
            get { return !_right; }
        }

        public bool Back
        {
            get { return _back; }
        }

        public bool Front
        {
            get { return !_back; }
        }

        public Orientation FlipSide()
        {
            return new Orientation(!_right, _back);
        }

        public Orientation FlipFront()
        {
            return new Orientation(_right, !_back);
        }

        public Orientation Flip()
        {
            return new Orientation(!_right, !_back);
        }

        public override string ToString()
        {
            return string.Format("[Orientation: {0} {1}]", Right ? "Right" : "Left", Back ? "Back" : "Front");
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Orientation))
            {
                return false;
            }

            Orientation other = (Orientation)obj;
            return other == this;
        }

        public override int GetHashCode()
        {
            int right = Convert.ToInt32(_right);
            int back = Convert.ToInt32(_back);

            // Gives values 0 to 3, one per orientation. For example, RightFront is (1 << 1) | 0 =
            // 2.
            return (right << 1) | back;
        }

        /// <summary>
        /// LeftFront maps to back, LeftBack to left, RightFront to right and RightBack to forward.
        /// </summary>
        public static Vector3 ToVector(Orientation value)
        {
            if (value == LeftFront)
            {
                return Vector3.back;
            }
            if (value == LeftBack)
            {
                return Vector3.left;
            }
            if (value == RightFront)
            {
                return Vector3.right;
            }
            if (value == RightBack)
            {
                return Vector3.forward;
            }

            return Vector3.zero;
        }

        public static bool operator ==(Orientation o1, Orientation o2)
        {
            return o1._right == o2._right && o1._back == o2._back;
        }

        public static bool operator !=(Orientation o1, Orientation o2)
        {
            return o1._right != o2._right || o1._back != o2._back;
        }
    }
}
