// Stand-in for Farseer Physics 2.x (a modified build), which is not available: a plain rigid-body
// simulator of its own, written from the game's calls. Units are pixels; convex polygon pieces
// collide, a sequential-impulse solver with friction and restitution resolves contacts and joints,
// and position errors are corrected separately so they add no speed. Adds and removes wait for the
// next Update, so they are safe inside collision callbacks.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// Which geom shapes the game builds: DistanceGrid asks for rectangle geoms, SAT for polygon,
    /// pyramid and circle geoms.
    /// </summary>
    public enum NarrowPhaseCollider
    {
        DistanceGrid,
        SAT
    }

    [Flags]
    public enum CollisionCategory
    {
        Cat1 = 1,
        Cat2 = 2,
        All = int.MaxValue
    }

    /// <summary>Minimum: a contact uses the lower friction coefficient of its two geoms.</summary>
    public enum FrictionType
    {
        Minimum
    }

    public class PhysicsSimulator
    {
        readonly Vector2 _gravity;
        readonly List<Body> _bodies = new List<Body>();
        readonly List<Geom> _geoms = new List<Geom>();
        readonly List<Joint> _joints = new List<Joint>();
        readonly List<FixedLinearSpring> _springs = new List<FixedLinearSpring>();
        readonly List<object> _toAdd = new List<object>();
        readonly List<object> _toRemove = new List<object>();
        readonly Dictionary<long, Arbiter> _arbiters = new Dictionary<long, Arbiter>();
        readonly HashSet<long> _jointedBodies = new HashSet<long>();

        public static NarrowPhaseCollider NarrowPhaseCollider;

        public PhysicsSimulator(Vector2 gravity)
        {
            _gravity = gravity;
            Enabled = true;
            BiasFactor = 0.2f;
            Iterations = 10;
            MaxContactsToDetect = 4;
            MaxContactsToResolve = 2;
            AllowedPenetration = 0.1f;
        }

        /// <summary>Share of the remaining penetration removed per second times the step rate.</summary>
        public float BiasFactor { get; set; }
        public int Iterations { get; set; }
        /// <summary>Contacts kept per geom pair, deepest first; all of them are resolved.</summary>
        public int MaxContactsToDetect { get; set; }
        /// <summary>Kept for the callers; each convex pair yields at most two contacts anyway.</summary>
        public int MaxContactsToResolve { get; set; }
        /// <summary>Penetration (px) left uncorrected, so resting contacts stay in touch.</summary>
        public float AllowedPenetration { get; set; }
        public FrictionType FrictionType { get; set; }
        /// <summary>False freezes the world; adds and removes are still carried out.</summary>
        public bool Enabled { get; set; }
        public bool EnableDiagnostics { get; }
        public List<Body> BodyList { get { return _bodies; } }
        public List<Geom> GeomList { get { return _geoms; } }

        internal void Add(object item)
        {
            _toAdd.Add(item);
        }

        /// <summary>Adds the joint at the next Update.</summary>
        public void Add(Joint joint)
        {
            _toAdd.Add(joint);
        }

        /// <summary>Removes the geom at the next Update; its contacts end without OnSeparation.</summary>
        public void Remove(Geom geom)
        {
            _toRemove.Add(geom);
        }

        /// <summary>
        /// Removes the body at the next Update, with its geoms and the joints and springs on it.
        /// </summary>
        public void Remove(Body body)
        {
            _toRemove.Add(body);
        }

        public void Clear()
        {
            _bodies.Clear();
            _geoms.Clear();
            _joints.Clear();
            _springs.Clear();
            _toAdd.Clear();
            _toRemove.Clear();
            _arbiters.Clear();
        }

        /// <summary>The first geom (static ones included) whose shape holds the point, or null.</summary>
        public Geom Collide(Vector2 point)
        {
            foreach (Geom geom in _geoms)
            {
                if (geom.Contains(point))
                    return geom;
            }
            return null;
        }

        /// <summary>
        /// One step: pending adds and removes, springs, contacts and their callbacks, then forces,
        /// gravity and the solver. Forces applied since the last step act over this one step and
        /// are then cleared.
        /// </summary>
        public void Update(float dt)
        {
            ProcessPending();
            if (!Enabled || dt <= 0f)
                return;

            _springs.RemoveAll(s => s.IsDisposed);
            foreach (FixedLinearSpring spring in _springs)
                spring.ApplyForce();

            _jointedBodies.Clear();
            foreach (Joint joint in _joints)
                _jointedBodies.Add(PairKey(joint.Body1.Id, joint.Body2.Id));
            DetectContacts();

            foreach (Body body in _bodies)
                body.IntegrateVelocity(_gravity, dt);

            float invDt = 1f / dt;
            List<Arbiter> arbiters = new List<Arbiter>(_arbiters.Values).FindAll(a => a.IsResolved);
            foreach (Arbiter arbiter in arbiters)
                arbiter.PreStep(invDt, BiasFactor, AllowedPenetration);
            foreach (Joint joint in _joints.FindAll(j => !j.PreStep(invDt)))
            {
                _joints.Remove(joint);
                joint.OnBroke();
            }
            foreach (Arbiter arbiter in arbiters)
                arbiter.WarmStart();
            for (int i = 0; i < Iterations; i++)
            {
                foreach (Joint joint in _joints)
                    joint.Solve(false);
                foreach (Arbiter arbiter in arbiters)
                    arbiter.Solve(false);
            }
            for (int i = 0; i < Iterations; i++)
            {
                foreach (Joint joint in _joints)
                    joint.Solve(true);
                foreach (Arbiter arbiter in arbiters)
                    arbiter.Solve(true);
            }

            foreach (Body body in _bodies)
                body.IntegratePosition(dt);
        }

        static long PairKey(int id1, int id2)
        {
            return id1 < id2 ? ((long)id1 << 32) | (uint)id2 : ((long)id2 << 32) | (uint)id1;
        }

        void ProcessPending()
        {
            foreach (object item in _toAdd)
            {
                if (item is Body && !_bodies.Contains((Body)item))
                    _bodies.Add((Body)item);
                else if (item is Geom && !_geoms.Contains((Geom)item))
                    _geoms.Add((Geom)item);
                else if (item is Joint && !_joints.Contains((Joint)item))
                    _joints.Add((Joint)item);
                else if (item is FixedLinearSpring && !_springs.Contains((FixedLinearSpring)item))
                    _springs.Add((FixedLinearSpring)item);
            }
            _toAdd.Clear();
            if (_toRemove.Count == 0)
                return;
            foreach (object item in _toRemove)
            {
                Body body = item as Body;
                if (body != null)
                {
                    _bodies.Remove(body);
                    _geoms.RemoveAll(g => g.Body == body);
                    _joints.RemoveAll(j => j.Body1 == body || j.Body2 == body);
                    _springs.RemoveAll(s => s.Body == body);
                }
                else
                {
                    _geoms.Remove(item as Geom);
                }
            }
            _toRemove.Clear();
            foreach (KeyValuePair<long, Arbiter> pair in new List<KeyValuePair<long, Arbiter>>(_arbiters))
            {
                if (!_geoms.Contains(pair.Value.Geom1) || !_geoms.Contains(pair.Value.Geom2))
                    _arbiters.Remove(pair.Key);
            }
        }

        bool CanCollide(Geom a, Geom b)
        {
            if (a.Body == b.Body || (a.Body.IsStatic && b.Body.IsStatic))
                return false;
            if (a.CollisionGroup != 0 && a.CollisionGroup == b.CollisionGroup)
                return false;
            if ((a.CollisionCategories & b.CollidesWith) == 0 && (b.CollisionCategories & a.CollidesWith) == 0)
                return false;
            return !_jointedBodies.Contains(PairKey(a.Body.Id, b.Body.Id));
        }

        /// <summary>
        /// Finds touching pairs, keeps their contacts for warm starting and calls OnCollision for
        /// each (first geom, then second; false cancels the contact and skips the other handler).
        /// Pairs that stopped touching get OnSeparation on both geoms.
        /// </summary>
        void DetectContacts()
        {
            foreach (Geom geom in _geoms)
                geom.Refresh();
            foreach (Arbiter arbiter in _arbiters.Values)
                arbiter.IsTouching = false;

            for (int i = 0; i < _geoms.Count; i++)
            {
                Geom a = _geoms[i];
                for (int j = i + 1; j < _geoms.Count; j++)
                {
                    Geom b = _geoms[j];
                    if (!a.Overlaps(b) || !CanCollide(a, b))
                        continue;
                    ContactList contacts = Collider.Collide(a, b, MaxContactsToDetect);
                    if (contacts.Count == 0)
                        continue;

                    long key = PairKey(a.Id, b.Id);
                    Arbiter arbiter;
                    if (!_arbiters.TryGetValue(key, out arbiter))
                    {
                        arbiter = new Arbiter(a, b);
                        _arbiters.Add(key, arbiter);
                    }
                    arbiter.Update(contacts);
                    bool resolve = true;
                    if (a.OnCollision != null)
                        resolve = a.OnCollision(a, b, contacts);
                    if (resolve && b.OnCollision != null)
                        resolve = b.OnCollision(b, a, contacts);
                    arbiter.IsResolved = resolve && a.CollisionResponseEnabled && b.CollisionResponseEnabled;
                }
            }

            foreach (KeyValuePair<long, Arbiter> pair in new List<KeyValuePair<long, Arbiter>>(_arbiters))
            {
                if (pair.Value.IsTouching)
                    continue;
                Geom a = pair.Value.Geom1, b = pair.Value.Geom2;
                _arbiters.Remove(pair.Key);
                if (a.OnSeparation != null)
                    a.OnSeparation(a, b);
                if (b.OnSeparation != null)
                    b.OnSeparation(b, a);
            }
        }
    }
}
