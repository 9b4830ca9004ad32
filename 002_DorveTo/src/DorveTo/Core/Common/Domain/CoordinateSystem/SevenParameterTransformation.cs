/*
 * Immutable holder for the seven values of a datum shift between coordinate systems: three
 * translations, three rotation angles and one scale factor. No calculation happens here; the
 * values only pass to whatever code applies the shift.
 */
namespace DorveTo.Core.Common.Domain.CoordinateSystem {

internal class SevenParameterTransformation {
        private readonly double _translationX;
        private readonly double _translationY;
        private readonly double _translationZ;
        private readonly Angle _rotationX;
        private readonly Angle _rotationY;
        private readonly Angle _rotationZ;
        private readonly double _scale;

        /// <summary>
        /// Takes scale before the three rotations, unlike the field order, so positional callers
        /// must pass translations, then scale, then rotations X, Y, Z.
        /// </summary>
        public SevenParameterTransformation(double translationX, double translationY, double translationZ, double scale, Angle rotationX, Angle rotationY, Angle rotationZ) {
            _translationX = translationX;
            _translationY = translationY;
            _translationZ = translationZ;
            _rotationX = rotationX;
            _rotationY = rotationY;
            _rotationZ = rotationZ;
            _scale = scale;
        }

        public double TranslationX {
            get { return _translationX; }
        }

        public double TranslationY {
            get { return _translationY; }
        }

        public double TranslationZ {
            get { return _translationZ; }
        }

        public Angle RotationX {
            get { return _rotationX; }
        }

        public Angle RotationY {
            get { return _rotationY; }
        }

        public Angle RotationZ {
            get { return _rotationZ; }
        }

        public double Scale {
            get { return _scale; }
        }
    }
}
