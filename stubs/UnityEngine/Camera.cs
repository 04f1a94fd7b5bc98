// Stands in for the Unity engine's Camera: it draws nothing, but projects between world and
// screen from its transform, field of view and the screen size, as Unity does.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active object tagged "MainCamera", else the first camera.
        public static Camera main
        {
            get
            {
                Object[] cameras = Resources.FindObjectsOfTypeAll(typeof(Camera));
                foreach (Camera c in cameras)
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return cameras.Length > 0 ? (Camera)cameras[0] : null;
            }
        }

        public void Render() { }

        // Half the view's height and width at a distance of 1.
        Vector2 HalfView()
        {
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Vector2(h * Screen.width / Screen.height, h);
        }

        // The screen point's z is the distance along the camera's view direction.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView();
            return new Vector3(
                (p.x / (p.z * half.x) + 1f) * 0.5f * Screen.width,
                (p.y / (p.z * half.y) + 1f) * 0.5f * Screen.height,
                p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView();
            Vector3 p = new Vector3(
                (position.x / Screen.width * 2f - 1f) * position.z * half.x,
                (position.y / Screen.height * 2f - 1f) * position.z * half.y,
                position.z);
            return transform.position + transform.rotation * p;
        }

        // The ray starts on the near plane and points away from the camera.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, origin - transform.position);
        }
    }
}
