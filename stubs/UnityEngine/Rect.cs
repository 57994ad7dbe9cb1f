// Stand-in for the Unity engine: Rect.
using System;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float _xMin;
        private float _yMin;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _xMin = x;
            _yMin = y;
            _width = width;
            _height = height;
        }

        public float x { get => _xMin; set => _xMin = value; }
        public float y { get => _yMin; set => _yMin = value; }
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }

        public Vector2 position
        {
            get => new Vector2(_xMin, _yMin);
            set { _xMin = value.x; _yMin = value.y; }
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set { _width = value.x; _height = value.y; }
        }

        public Vector2 center
        {
            get => new Vector2(_xMin + _width / 2f, _yMin + _height / 2f);
            set { _xMin = value.x - _width / 2f; _yMin = value.y - _height / 2f; }
        }

        public float xMin
        {
            get => _xMin;
            set { float oldMax = xMax; _xMin = value; _width = oldMax - _xMin; }
        }

        public float yMin
        {
            get => _yMin;
            set { float oldMax = yMax; _yMin = value; _height = oldMax - _yMin; }
        }

        public float xMax
        {
            get => _xMin + _width;
            set => _width = value - _xMin;
        }

        public float yMax
        {
            get => _yMin + _height;
            set => _height = value - _yMin;
        }

        public Vector2 min
        {
            get => new Vector2(xMin, yMin);
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get => new Vector2(xMax, yMax);
            set { xMax = value.x; yMax = value.y; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
        public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

        public bool Equals(Rect other)
        {
            return _xMin == other._xMin && _yMin == other._yMin && _width == other._width && _height == other._height;
        }

        public override bool Equals(object other)
        {
            return other is Rect r && Equals(r);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_xMin, _yMin, _width, _height);
        }
    }
}
