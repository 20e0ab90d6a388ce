// Stand-in for Unity's audio and camera, not Unity's code: sounds are printed, the camera is a pinhole.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[sound] {clip?.name}");
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1920, pixelHeight = 1080;

        public static Camera main => Object.FindObjectOfType<Camera>();

        // Looks along its local z, the screen centre at half its pixel width and height.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float focal = pixelHeight / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(pixelWidth / 2f + focal * local.x / local.z, pixelHeight / 2f + focal * local.y / local.z, local.z);
        }
    }
}
