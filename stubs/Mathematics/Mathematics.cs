// Plain stand-in of Unity.Mathematics: only quaternion.identity, convertible to Quaternion.
namespace Unity.Mathematics
{
    public struct quaternion
    {
        public static quaternion identity => default;
        public static implicit operator UnityEngine.Quaternion(quaternion q) => UnityEngine.Quaternion.identity;
    }
}
