/*
 * Tests camera orientation against nadir: the quaternion rotates the -Y axis, and the angle
 * between that result and +Z must stay under 10 degrees.
 */
namespace DorveTo.Core.Common.Domain.Navigation {
    internal class NavigationHelper {
        private const double NadirAngleToleranceDegrees = 10.0;
        
        public static bool CameraResultIsCloseToNadir(Quaternion quaternion) =>
            CalculateMinusYToZDeviationAngle(quaternion).ToDegrees() < NadirAngleToleranceDegrees;

        public static Angle CalculateMinusYToZDeviationAngle(Quaternion quaternion) =>        
            VectorExtensions2.AngularDistance(QuaternionMath.Rotate(quaternion, new Vector33(0.0, -1.0, 0.0)),
                new Vector33(0.0, 0.0, 1.0));
    }
}
