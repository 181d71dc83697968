// Stands in for Unity's engine: game objects and their components, the camera and the physics
// of the one collider a water scene has. It renders nothing; the host drives it by SendMessage.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public Transform transform = new Transform();

        private List<Component> components = new List<Component>();

        // Creates and attaches a component; Awake is left for the host to send.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // Calls the method of that name with no arguments on each component, in the order added.
        public void SendMessage(string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var component in components.ToArray())
            {
                var method = component.GetType().GetMethod(methodName, flags, null, System.Type.EmptyTypes, null);
                // A method that no component has is silently skipped; Unity's SendMessage reports
                // a missing receiver as an error by default.
                if (method != null)
                {
                    method.Invoke(component, null);
                }
            }
        }
    }

    // Has no rotation: right and forward are the world x and z axes.
    public class Transform
    {
        public Vector3 position;

        public Vector3 right { get { return Vector3.right; } }
        public Vector3 forward { get { return Vector3.forward; } }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    // A plain top-down view: screen point (x, y) looks straight down onto the world point (x, 0, y).
    public class Camera : Component
    {
        public static Camera main { get; private set; }

        public Camera()
        {
            // The first camera built becomes main, with no tag check; Unity uses the enabled
            // camera tagged MainCamera.
            if (main == null)
            {
                main = this;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, transform.position.y, position.y), -Vector3.up);
        }
    }

    // The scene's one collider is the ground plane y = 0 on which the water lies.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            float distance;
            hitInfo = new RaycastHit();
            if (!new Plane(Vector3.up, 0f).Raycast(ray, out distance))
            {
                return false;
            }
            hitInfo.point = ray.origin + ray.direction * distance;
            return true;
        }
    }
}
