// Stand-in for Unity's cameras, renderers and physics, kept plain: colliders are axis-aligned
// boxes (a sphere is the box around it), rays are tested against those boxes, and a Rigidbody
// moves each frame under gravity and drag, rests on a solid collider below it, stops against one
// beside it, and sends OnCollisionEnter / OnTriggerEnter when a contact begins. Left out: rotation
// of colliders, meshes, joints, friction, bounciness, continuous collision, layers masks in
// raycasts, FixedUpdate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Host.LiveObjects().Where(_g => _g.tag == "MainCamera" && _g.activeInHierarchy)
                    .Select(_g => _g.GetComponent<Camera>()).FirstOrDefault(_c => _c != null && _c.enabled);
            }
        }

        /// <summary>
        /// Read-only here and always the screen's width over its height, whereas in Unity aspect
        /// can also be set.
        /// </summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Ray ViewportPointToRay(Vector3 _viewport)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = new Vector3((_viewport.x * 2f - 1f) * tan * aspect, (_viewport.y * 2f - 1f) * tan, 1f);
            // The ray starts at the camera's position, whereas Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Ray ScreenPointToRay(Vector3 _screen)
        {
            return ViewportPointToRay(new Vector3(_screen.x / Screen.width, _screen.y / Screen.height, 0f));
        }

        public Vector3 WorldToScreenPoint(Vector3 _world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (_world - transform.position);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float vx = (local.x / (local.z * tan * aspect) + 1f) * 0.5f;
            float vy = (local.y / (local.z * tan) + 1f) * 0.5f;
            return new Vector3(vx * Screen.width, vy * Screen.height, local.z);
        }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes of the camera's view, normals pointing inside.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera _camera)
        {
            Transform t = _camera.transform;
            Vector3 pos = t.position;
            Vector3 fwd = t.forward;
            Vector3[] corners = new Vector3[4];
            Vector2[] vp = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            for (int i = 0; i < 4; i++)
                corners[i] = _camera.ViewportPointToRay(new Vector3(vp[i].x, vp[i].y, 0)).direction;
            Plane[] planes = new Plane[6];
            // The side planes come out as bottom, right, top and left, then near and far, whereas
            // Unity orders them left, right, bottom, top, near, far.
            for (int i = 0; i < 4; i++)
            {
                Vector3 normal = Vector3.Cross(corners[(i + 1) % 4], corners[i]).normalized;
                if (Vector3.Dot(normal, fwd) < 0)
                    normal = -normal;
                planes[i] = new Plane(normal, pos);
            }
            planes[4] = new Plane(fwd, pos + fwd * _camera.nearClipPlane);
            planes[5] = new Plane(-fwd, pos + fwd * _camera.farClipPlane);
            return planes;
        }

        public static bool TestPlanesAABB(Plane[] _planes, Bounds _bounds)
        {
            foreach (Plane p in _planes)
            {
                Vector3 n = p.normal;
                Vector3 farthest = new Vector3(n.x >= 0 ? _bounds.max.x : _bounds.min.x, n.y >= 0 ? _bounds.max.y : _bounds.min.y, n.z >= 0 ? _bounds.max.z : _bounds.min.z);
                if (p.GetDistanceToPoint(farthest) < 0)
                    return false;
            }
            return true;
        }
    }

    public class Renderer : Component
    {
        Material mMaterial;

        public bool enabled = true;

        public Material material
        {
            // The first read creates a blank Material, whereas Unity returns a copy of the shared
            // material; materials always holds just this one.
            get { return mMaterial ?? (mMaterial = new Material { name = name + " (Instance)" }); }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
        }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial(string _name)
        {
            name = _name;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public Vector3 center;

        protected virtual Vector3 LocalSize
        {
            get { return Vector3.one; }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), size);
            }
        }

        public bool Raycast(Ray _ray, out RaycastHit _hit, float _distance)
        {
            _hit = new RaycastHit();
            float d;
            if (!bounds.IntersectRay(_ray, out d) || d > _distance)
                return false;
            _hit = new RaycastHit { collider = this, distance = d, point = _ray.GetPoint(d) };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        protected override Vector3 LocalSize
        {
            get { return size; }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        protected override Vector3 LocalSize
        {
            // A non-uniform scale stretches this box on each axis, whereas Unity scales a sphere's
            // radius by the largest axis of the scale.
            get { return Vector3.one * radius * 2f; }
        }
    }

    public class Rigidbody : Component
    {
        internal HashSet<Collider> mTouching = new HashSet<Collider>();

        public Vector3 velocity;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
    }

    public static class LayerMask
    {
        static List<string> sLayers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "" };

        /// <summary>A name not known yet gets the next free user layer.</summary>
        public static int NameToLayer(string _name)
        {
            int index = sLayers.IndexOf(_name);
            // A name that is not known is added as a new layer here, whereas Unity returns -1.
            if (index < 0)
            {
                sLayers.Add(_name);
                index = sLayers.Count - 1;
            }
            return index;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static IEnumerable<Collider> Colliders()
        {
            return Host.LiveObjects().Where(_g => _g.activeInHierarchy).SelectMany(_g => _g.GetComponents<Collider>()).Where(_c => _c.enabled);
        }

        public static RaycastHit[] RaycastAll(Ray _ray)
        {
            return RaycastAll(_ray, Mathf.Infinity);
        }

        public static RaycastHit[] RaycastAll(Ray _ray, float _distance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            // Colliders on the Ignore Raycast layer are tested too, though Unity's default raycast
            // mask skips them.
            foreach (Collider c in Colliders())
            {
                RaycastHit hit;
                if (c.Raycast(_ray, out hit, _distance))
                    hits.Add(hit);
            }
            return hits.ToArray();
        }

        internal static void Step(float _dt)
        {
            if (_dt <= 0f)
                return;
            Collider[] colliders = Colliders().ToArray();
            foreach (Rigidbody body in Host.LiveObjects().Where(_g => _g.activeInHierarchy).Select(_g => _g.rigidbody).Where(_r => _r != null).ToArray())
            {
                Collider own = body.collider;
                if (!body.isKinematic)
                {
                    if (body.useGravity)
                        body.velocity += gravity * _dt;
                    body.velocity *= Mathf.Clamp01(1f - body.drag * _dt);
                    Move(body, own, colliders, _dt);
                }
                if (own != null)
                    Contacts(body, own, colliders);
            }
        }

        /// <summary>Moves the body one axis at a time and stops it against solid colliders.</summary>
        static void Move(Rigidbody _body, Collider _own, Collider[] _colliders, float _dt)
        {
            Transform t = _body.transform;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 step = Vector3.zero;
                step[axis] = _body.velocity[axis] * _dt;
                if (step[axis] == 0f)
                    continue;
                t.position += step;
                if (_own == null)
                    continue;
                foreach (Collider other in _colliders)
                {
                    if (other == _own || other.isTrigger || other.transform.IsChildOf(t))
                        continue;
                    Bounds a = _own.bounds, b = other.bounds;
                    if (Overlap(a, b, 0) <= 1e-4f || Overlap(a, b, 1) <= 1e-4f || Overlap(a, b, 2) <= 1e-4f)
                        continue;
                    Vector3 back = Vector3.zero;
                    back[axis] = step[axis] > 0 ? b.min[axis] - a.max[axis] : b.max[axis] - a.min[axis];
                    t.position += back;
                    Vector3 v = _body.velocity;
                    v[axis] = 0f;
                    _body.velocity = v;
                }
            }
        }

        static float Overlap(Bounds _a, Bounds _b, int _axis)
        {
            return Mathf.Min(_a.max[_axis], _b.max[_axis]) - Mathf.Max(_a.min[_axis], _b.min[_axis]);
        }

        /// <summary>A contact begins when the boxes touch (a solid one within a hair).</summary>
        static void Contacts(Rigidbody _body, Collider _own, Collider[] _colliders)
        {
            Bounds mine = _own.bounds;
            Bounds grown = new Bounds(mine.center, mine.size + Vector3.one * 0.02f);
            foreach (Collider other in _colliders)
            {
                if (other == _own || other.transform.IsChildOf(_body.transform))
                    continue;
                bool touching = other.isTrigger ? mine.Intersects(other.bounds) : grown.Intersects(other.bounds);
                if (!touching)
                {
                    _body.mTouching.Remove(other);
                    continue;
                }
                if (!_body.mTouching.Add(other))
                    continue;
                if (other.isTrigger || _own.isTrigger)
                {
                    other.gameObject.SendMessage("OnTriggerEnter", _own, SendMessageOptions.DontRequireReceiver);
                    _own.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    _own.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other }, SendMessageOptions.DontRequireReceiver);
                    other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = _own }, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
