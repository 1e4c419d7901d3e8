// Stand-in for Farseer Physics 2.x (a modified build), which is not available: geoms (convex
// pieces of a polygon outline), contacts and their callbacks, AABB and Vertices, written from the
// game's calls. See PhysicsSimulator.cs.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Called every step a pair touches; returning false cancels the contact.</summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    /// <summary>Called on each geom of a pair that stopped touching.</summary>
    public delegate void SeparationEventHandler(Geom geometry1, Geom geometry2);

    public class Contact
    {
        internal Vector2 Normal;
        internal int Id;
        internal Vector2 R1, R2;
        internal float MassNormal, MassTangent, Bias, Bounce;
        internal float NormalImpulse, TangentImpulse, BiasImpulse;

        internal Contact(Vector2 position, Vector2 normal, float separation, int id)
        {
            Position = position;
            Normal = normal;
            Separation = separation;
            Id = id;
        }

        /// <summary>World point of the contact.</summary>
        public Vector2 Position { get; private set; }
        /// <summary>Negative while the geoms overlap.</summary>
        public float Separation { get; private set; }
    }

    /// <summary>Contacts of one pair, deepest first; the normal points from the first geom to the second.</summary>
    public class ContactList : List<Contact>
    {
    }

    public struct AABB
    {
        Vector2 _min;
        Vector2 _max;

        public AABB(Vector2 min, Vector2 max)
        {
            _min = min;
            _max = max;
        }

        public AABB(ref Vector2 min, ref Vector2 max)
        {
            _min = min;
            _max = max;
        }

        /// <summary>True when the point lies inside or on the edge.</summary>
        public bool Contains(Vector2 point)
        {
            return point.X >= _min.X && point.X <= _max.X && point.Y >= _min.Y && point.Y <= _max.Y;
        }
    }

    public class Vertices : List<Vector2>
    {
        internal Vertices()
        {
        }

        public Vertices(ref Vector2[] vertices)
            : base(vertices)
        {
        }

        /// <summary>A rectangle centred on the origin.</summary>
        public static Vertices CreateSimpleRectangle(float width, float height)
        {
            Vertices vertices = new Vertices();
            vertices.Add(new Vector2(-width / 2f, -height / 2f));
            vertices.Add(new Vector2(width / 2f, -height / 2f));
            vertices.Add(new Vector2(width / 2f, height / 2f));
            vertices.Add(new Vector2(-width / 2f, height / 2f));
            return vertices;
        }

        /// <summary>
        /// A triangle standing on its base, centred on its bounding box: apex at the top (Y down),
        /// base corners at the bottom. Its centroid is height/6 below the origin.
        /// </summary>
        public static Vertices CreateSimplePyramid(float width, float height)
        {
            Vertices vertices = new Vertices();
            vertices.Add(new Vector2(0f, -height / 2f));
            vertices.Add(new Vector2(width / 2f, height / 2f));
            vertices.Add(new Vector2(-width / 2f, height / 2f));
            return vertices;
        }

        /// <summary>The area centroid (the mean point when the outline has no area).</summary>
        public Vector2 GetCentroid()
        {
            float area = 0f;
            Vector2 sum = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i];
                Vector2 b = this[(i + 1) % Count];
                float cross = a.X * b.Y - a.Y * b.X;
                area += cross;
                sum += (a + b) * cross;
            }
            if (Math.Abs(area) < 1e-4f)
            {
                sum = Vector2.Zero;
                foreach (Vector2 v in this)
                    sum += v;
                return Count == 0 ? sum : sum / Count;
            }
            return sum / (3f * area);
        }
    }

    /// <summary>
    /// A collision shape fixed to a body: a polygon outline split into convex pieces (a concave
    /// outline is cut into triangles).
    /// </summary>
    public class Geom
    {
        static int _nextId;

        internal readonly int Id = ++_nextId;
        readonly Body _body;
        readonly Vector2 _offset;
        readonly Vector2[] _localOutline;
        readonly Vector2[][] _localPieces;
        readonly Vertices _worldOutline = new Vertices();
        internal Vector2[][] WorldPieces;
        internal Vector2[][] WorldNormals;
        float _minX, _minY, _maxX, _maxY;
        Vector2 _refreshedPosition;
        float _refreshedRotation = float.NaN;

        public CollisionEventHandler OnCollision;
        public SeparationEventHandler OnSeparation;

        internal Geom(Body body, IList<Vector2> localOutline, Vector2 offset)
        {
            _body = body;
            _offset = offset;
            _localOutline = new Vector2[localOutline.Count];
            localOutline.CopyTo(_localOutline, 0);
            _localPieces = Decompose(_localOutline);
            WorldPieces = new Vector2[_localPieces.Length][];
            WorldNormals = new Vector2[_localPieces.Length][];
            for (int i = 0; i < _localPieces.Length; i++)
            {
                WorldPieces[i] = new Vector2[_localPieces[i].Length];
                WorldNormals[i] = new Vector2[_localPieces[i].Length];
            }
            CollisionResponseEnabled = true;
            FrictionCoefficient = 0.2f;
            CollisionCategories = CollisionCategory.All;
            CollidesWith = CollisionCategory.All;
        }

        public Body Body { get { return _body; } }
        public object Tag { get; set; }
        /// <summary>False: contacts are still found and reported, but nothing pushes back.</summary>
        public bool CollisionResponseEnabled { get; set; }
        public float FrictionCoefficient { get; set; }
        public float RestitutionCoefficient { get; set; }
        /// <summary>Geoms sharing a non-zero group never collide.</summary>
        public int CollisionGroup { get; set; }
        public CollisionCategory CollisionCategories { get; set; }
        public CollisionCategory CollidesWith { get; set; }
        public Vector2 Position { get { return _body.GetWorldPosition(_offset); } }

        /// <summary>The outline in world coordinates, at the body's current pose.</summary>
        public Vertices WorldVertices
        {
            get
            {
                Refresh();
                return _worldOutline;
            }
        }

        /// <summary>Brings the world outline, pieces, normals and bounds up to the body's pose.</summary>
        internal void Refresh()
        {
            if (_body.Position == _refreshedPosition && _body.Rotation == _refreshedRotation)
                return;
            _refreshedPosition = _body.Position;
            _refreshedRotation = _body.Rotation;
            _worldOutline.Clear();
            foreach (Vector2 v in _localOutline)
                _worldOutline.Add(_body.GetWorldPosition(v));
            _minX = _minY = float.MaxValue;
            _maxX = _maxY = float.MinValue;
            for (int p = 0; p < _localPieces.Length; p++)
            {
                Vector2[] local = _localPieces[p];
                Vector2[] world = WorldPieces[p];
                for (int i = 0; i < local.Length; i++)
                {
                    world[i] = _body.GetWorldPosition(local[i]);
                    _minX = Math.Min(_minX, world[i].X);
                    _minY = Math.Min(_minY, world[i].Y);
                    _maxX = Math.Max(_maxX, world[i].X);
                    _maxY = Math.Max(_maxY, world[i].Y);
                }
                for (int i = 0; i < local.Length; i++)
                {
                    Vector2 edge = world[(i + 1) % world.Length] - world[i];
                    WorldNormals[p][i] = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
                }
            }
        }

        internal bool Overlaps(Geom other)
        {
            return _minX <= other._maxX && other._minX <= _maxX && _minY <= other._maxY && other._minY <= _maxY;
        }

        internal bool Contains(Vector2 point)
        {
            Refresh();
            for (int p = 0; p < WorldPieces.Length; p++)
            {
                bool inside = true;
                for (int i = 0; i < WorldPieces[p].Length && inside; i++)
                    inside = Vector2.Dot(WorldNormals[p][i], point - WorldPieces[p][i]) <= 0f;
                if (inside)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Splits an outline into convex pieces with positive winding, so each edge normal
        /// (edge.Y, -edge.X) points outwards. Repeated points are dropped; an outline without area
        /// gives no piece.
        /// </summary>
        static Vector2[][] Decompose(Vector2[] outline)
        {
            List<Vector2> points = new List<Vector2>();
            foreach (Vector2 v in outline)
            {
                if (points.Count == 0 || Vector2.DistanceSquared(points[points.Count - 1], v) > 1e-4f)
                    points.Add(v);
            }
            while (points.Count > 1 && Vector2.DistanceSquared(points[0], points[points.Count - 1]) <= 1e-4f)
                points.RemoveAt(points.Count - 1);
            float area = 0f;
            for (int i = 0; i < points.Count; i++)
                area += Collider.Cross(points[i], points[(i + 1) % points.Count]);
            if (points.Count < 3 || Math.Abs(area) < 1e-3f)
                return new Vector2[0][];
            if (area < 0f)
                points.Reverse();

            bool convex = true;
            for (int i = 0; i < points.Count && convex; i++)
            {
                Vector2 a = points[i], b = points[(i + 1) % points.Count], c = points[(i + 2) % points.Count];
                convex = Collider.Cross(b - a, c - b) >= -1e-4f;
            }
            if (convex)
                return new Vector2[][] { points.ToArray() };

            // Ear clipping: cut off convex corners whose triangle holds no other point.
            List<Vector2[]> pieces = new List<Vector2[]>();
            while (points.Count > 3)
            {
                int ear = -1;
                for (int i = 0; i < points.Count && ear < 0; i++)
                {
                    Vector2 a = points[(i + points.Count - 1) % points.Count], b = points[i], c = points[(i + 1) % points.Count];
                    if (Collider.Cross(b - a, c - b) <= 1e-4f)
                        continue;
                    bool empty = true;
                    foreach (Vector2 p in points)
                    {
                        if (p != a && p != b && p != c && Collider.Cross(b - a, p - a) >= 0f && Collider.Cross(c - b, p - b) >= 0f && Collider.Cross(a - c, p - c) >= 0f)
                            empty = false;
                    }
                    if (empty)
                        ear = i;
                }
                if (ear < 0)
                    break;
                Vector2[] triangle = { points[(ear + points.Count - 1) % points.Count], points[ear], points[(ear + 1) % points.Count] };
                pieces.Add(triangle);
                points.RemoveAt(ear);
            }
            if (points.Count == 3 && Collider.Cross(points[1] - points[0], points[2] - points[1]) > 1e-4f)
                pieces.Add(points.ToArray());
            return pieces.ToArray();
        }
    }

    /// <summary>Contact points between two geoms, by separating axes and edge clipping.</summary>
    internal static class Collider
    {
        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        internal static ContactList Collide(Geom a, Geom b, int maxContacts)
        {
            ContactList contacts = new ContactList();
            for (int i = 0; i < a.WorldPieces.Length; i++)
            {
                for (int j = 0; j < b.WorldPieces.Length; j++)
                    CollidePieces(a.WorldPieces[i], a.WorldNormals[i], b.WorldPieces[j], b.WorldNormals[j], (i * 31 + j) * 4096, contacts);
            }
            contacts.Sort((c1, c2) => c1.Separation.CompareTo(c2.Separation));
            if (contacts.Count > maxContacts)
                contacts.RemoveRange(maxContacts, contacts.Count - maxContacts);
            return contacts;
        }

        /// <summary>The largest gap between polygon 1's edges and polygon 2 (negative: overlap).</summary>
        static float MaxSeparation(Vector2[] points1, Vector2[] normals1, Vector2[] points2, out int edge)
        {
            float max = float.MinValue;
            edge = 0;
            for (int i = 0; i < points1.Length; i++)
            {
                float min = float.MaxValue;
                foreach (Vector2 p in points2)
                    min = Math.Min(min, Vector2.Dot(normals1[i], p - points1[i]));
                if (min > max)
                {
                    max = min;
                    edge = i;
                }
            }
            return max;
        }

        static void CollidePieces(Vector2[] pa, Vector2[] na, Vector2[] pb, Vector2[] nb, int idBase, ContactList contacts)
        {
            int edgeA, edgeB;
            float separationA = MaxSeparation(pa, na, pb, out edgeA);
            if (separationA > 0f)
                return;
            float separationB = MaxSeparation(pb, nb, pa, out edgeB);
            if (separationB > 0f)
                return;

            // The reference face is the one of least overlap (A preferred), the incident edge the
            // other polygon's edge facing it most directly.
            bool flip = separationB > 0.95f * separationA + 0.01f;
            Vector2[] refPoints = flip ? pb : pa, refNormals = flip ? nb : na, incPoints = flip ? pa : pb, incNormals = flip ? na : nb;
            int refEdge = flip ? edgeB : edgeA;
            Vector2 normal = refNormals[refEdge];
            int incEdge = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incNormals.Length; i++)
            {
                float dot = Vector2.Dot(incNormals[i], normal);
                if (dot < minDot)
                {
                    minDot = dot;
                    incEdge = i;
                }
            }
            Vector2 r1 = refPoints[refEdge], r2 = refPoints[(refEdge + 1) % refPoints.Length];
            Vector2 v1 = incPoints[incEdge], v2 = incPoints[(incEdge + 1) % incPoints.Length];

            // Clip the incident edge to the reference face's side planes.
            Vector2 tangent = Vector2.Normalize(r2 - r1);
            float low = Vector2.Dot(tangent, r1), high = Vector2.Dot(tangent, r2);
            float d1 = Vector2.Dot(tangent, v1), d2 = Vector2.Dot(tangent, v2);
            if ((d1 < low && d2 < low) || (d1 > high && d2 > high))
                return;
            if (d1 != d2)
            {
                Vector2 a = v1, step = (v2 - v1) / (d2 - d1);
                v1 = a + step * (MathHelper.Clamp(d1, low, high) - d1);
                v2 = a + step * (MathHelper.Clamp(d2, low, high) - d1);
            }

            int id = idBase + (refEdge * 64 + incEdge) * 4 + (flip ? 2 : 0);
            AddContact(v1, r1, normal, flip, id, contacts);
            AddContact(v2, r1, normal, flip, id + 1, contacts);
        }

        static void AddContact(Vector2 point, Vector2 facePoint, Vector2 normal, bool flip, int id, ContactList contacts)
        {
            float separation = Vector2.Dot(normal, point - facePoint);
            if (separation > 0f)
                return;
            foreach (Contact c in contacts)
            {
                if (Vector2.DistanceSquared(c.Position, point) < 1f)
                    return;
            }
            contacts.Add(new Contact(point, flip ? -normal : normal, separation, id));
        }
    }

    /// <summary>A touching pair: its contacts, kept between steps for warm starting, and the solver rows.</summary>
    internal class Arbiter
    {
        /// <summary>Contacts slower than this (px/s) do not bounce, so resting bodies settle.</summary>
        const float RestitutionThreshold = 20f;

        internal readonly Geom Geom1, Geom2;
        internal ContactList Contacts = new ContactList();
        internal bool IsTouching, IsResolved;
        float _friction, _restitution;

        internal Arbiter(Geom geom1, Geom geom2)
        {
            Geom1 = geom1;
            Geom2 = geom2;
        }

        internal void Update(ContactList contacts)
        {
            foreach (Contact fresh in contacts)
            {
                foreach (Contact old in Contacts)
                {
                    if (old.Id == fresh.Id)
                    {
                        fresh.NormalImpulse = old.NormalImpulse;
                        fresh.TangentImpulse = old.TangentImpulse;
                    }
                }
            }
            Contacts = contacts;
            IsTouching = true;
            _friction = Math.Min(Geom1.FrictionCoefficient, Geom2.FrictionCoefficient);
            _restitution = (Geom1.RestitutionCoefficient + Geom2.RestitutionCoefficient) / 2f;
        }

        static Vector2 Tangent(Vector2 normal)
        {
            return new Vector2(-normal.Y, normal.X);
        }

        internal void PreStep(float invDt, float biasFactor, float allowedPenetration)
        {
            Body b1 = Geom1.Body, b2 = Geom2.Body;
            float m = b1.InvMass + b2.InvMass;
            foreach (Contact c in Contacts)
            {
                c.R1 = c.Position - b1.Position;
                c.R2 = c.Position - b2.Position;
                float rn1 = Collider.Cross(c.R1, c.Normal), rn2 = Collider.Cross(c.R2, c.Normal);
                c.MassNormal = 1f / (m + b1.InvInertia * rn1 * rn1 + b2.InvInertia * rn2 * rn2);
                Vector2 tangent = Tangent(c.Normal);
                float rt1 = Collider.Cross(c.R1, tangent), rt2 = Collider.Cross(c.R2, tangent);
                c.MassTangent = 1f / (m + b1.InvInertia * rt1 * rt1 + b2.InvInertia * rt2 * rt2);
                c.Bias = biasFactor * invDt * Math.Max(0f, -c.Separation - allowedPenetration);
                float approach = Vector2.Dot(b2.VelocityAt(c.R2, false) - b1.VelocityAt(c.R1, false), c.Normal);
                c.Bounce = approach < -RestitutionThreshold ? -_restitution * approach : 0f;
                c.BiasImpulse = 0f;
            }
        }

        /// <summary>Applies the last step's impulses again; runs after every PreStep, so no bounce is
        /// measured on speeds another contact's warm start gave.</summary>
        internal void WarmStart()
        {
            foreach (Contact c in Contacts)
            {
                Vector2 impulse = c.NormalImpulse * c.Normal + c.TangentImpulse * Tangent(c.Normal);
                Geom1.Body.ApplyImpulse(-impulse, c.R1, false);
                Geom2.Body.ApplyImpulse(impulse, c.R2, false);
            }
        }

        /// <summary>One pass over the contacts: velocities (friction, then normal), or with bias the
        /// position-correcting pseudo velocities.</summary>
        internal void Solve(bool bias)
        {
            Body b1 = Geom1.Body, b2 = Geom2.Body;
            if (!bias)
            {
                foreach (Contact c in Contacts)
                {
                    Vector2 tangent = Tangent(c.Normal);
                    float vt = Vector2.Dot(b2.VelocityAt(c.R2, false) - b1.VelocityAt(c.R1, false), tangent);
                    float maxFriction = _friction * c.NormalImpulse;
                    float tangentImpulse = MathHelper.Clamp(c.TangentImpulse - c.MassTangent * vt, -maxFriction, maxFriction);
                    Vector2 p = (tangentImpulse - c.TangentImpulse) * tangent;
                    c.TangentImpulse = tangentImpulse;
                    b1.ApplyImpulse(-p, c.R1, false);
                    b2.ApplyImpulse(p, c.R2, false);
                }
            }
            if (Contacts.Count == 2 && Contacts[0].Normal == Contacts[1].Normal && SolvePair(Contacts[0], Contacts[1], bias))
                return;
            foreach (Contact c in Contacts)
            {
                float impulse = bias ? c.BiasImpulse : c.NormalImpulse;
                SetNormalImpulse(c, Math.Max(impulse - c.MassNormal * NormalVelocityError(c, bias), 0f), bias);
            }
        }

        /// <summary>Normal speed of the contact beyond its target (the bounce, or with bias the correction).</summary>
        float NormalVelocityError(Contact c, bool bias)
        {
            Vector2 dv = Geom2.Body.VelocityAt(c.R2, bias) - Geom1.Body.VelocityAt(c.R1, bias);
            return Vector2.Dot(dv, c.Normal) - (bias ? c.Bias : c.Bounce);
        }

        void SetNormalImpulse(Contact c, float total, bool bias)
        {
            float delta = total - (bias ? c.BiasImpulse : c.NormalImpulse);
            Geom1.Body.ApplyImpulse(-delta * c.Normal, c.R1, bias);
            Geom2.Body.ApplyImpulse(delta * c.Normal, c.R2, bias);
            if (bias)
                c.BiasImpulse = total;
            else
                c.NormalImpulse = total;
        }

        /// <summary>
        /// Solves both normal impulses of a two-point contact at once (a 2x2 complementarity
        /// problem), so a body landing flat gets no spin from the order of its points. False when
        /// the points are too close for that; they are then solved one by one.
        /// </summary>
        bool SolvePair(Contact c1, Contact c2, bool bias)
        {
            Body b1 = Geom1.Body, b2 = Geom2.Body;
            Vector2 n = c1.Normal;
            float m = b1.InvMass + b2.InvMass;
            float r11 = Collider.Cross(c1.R1, n), r12 = Collider.Cross(c1.R2, n), r21 = Collider.Cross(c2.R1, n), r22 = Collider.Cross(c2.R2, n);
            float k11 = m + b1.InvInertia * r11 * r11 + b2.InvInertia * r12 * r12;
            float k22 = m + b1.InvInertia * r21 * r21 + b2.InvInertia * r22 * r22;
            float k12 = m + b1.InvInertia * r11 * r21 + b2.InvInertia * r12 * r22;
            float det = k11 * k22 - k12 * k12;
            if (k11 * k11 >= 1000f * det)
                return false;
            float a1 = bias ? c1.BiasImpulse : c1.NormalImpulse, a2 = bias ? c2.BiasImpulse : c2.NormalImpulse;
            float e1 = NormalVelocityError(c1, bias) - k11 * a1 - k12 * a2;
            float e2 = NormalVelocityError(c2, bias) - k12 * a1 - k22 * a2;
            // Both pushing, only the first, only the second, or neither: the first case that fits.
            float x1 = (k12 * e2 - k22 * e1) / det, x2 = (k12 * e1 - k11 * e2) / det;
            if (x1 < 0f || x2 < 0f)
            {
                x1 = Math.Max(-e1 / k11, 0f);
                x2 = 0f;
                if (k12 * x1 + e2 < 0f)
                {
                    x1 = 0f;
                    x2 = Math.Max(-e2 / k22, 0f);
                }
            }
            SetNormalImpulse(c1, x1, bias);
            SetNormalImpulse(c2, x2, bias);
            return true;
        }
    }
}
