// Stand-in for Farseer Physics 2.x (a modified build), which is not available: bodies, chains
// (Path), joints and the fixed linear spring, written from the game's calls. See
// PhysicsSimulator.cs.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body whose centre of mass is its Position. Setting Position or Rotation moves it
    /// and its geoms at once, with no speed implied.
    /// </summary>
    public class Body
    {
        static int _nextId;

        internal readonly int Id = ++_nextId;
        readonly float _invMassDynamic;
        readonly float _invInertiaDynamic;
        bool _isStatic;
        Vector2 _linearVelocity;
        float _angularVelocity;
        Vector2 _biasVelocity;
        float _biasAngularVelocity;
        Vector2 _force;
        float _torque;

        internal Body(float mass, float momentOfInertia)
        {
            _invMassDynamic = mass > 0f ? 1f / mass : 0f;
            _invInertiaDynamic = momentOfInertia > 0f ? 1f / momentOfInertia : 0f;
        }

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 LinearVelocity { get { return _linearVelocity; } }
        /// <summary>Kept for the callers; nothing sleeps.</summary>
        public float MinimumVelocity { get; set; }
        public string Tag { get; set; }
        public bool IsFailure { get; set; }
        public bool IsIgnoredByThreshold { get; set; }
        public object ActorOwningThisBody { get; set; }

        /// <summary>A static body does not move and stops at once when made static.</summary>
        public bool IsStatic
        {
            get { return _isStatic; }
            set
            {
                _isStatic = value;
                if (value)
                {
                    _linearVelocity = Vector2.Zero;
                    _angularVelocity = 0f;
                }
            }
        }

        /// <summary>A moving body that counts for the threshold: dynamic, not ignored, not a failure block.</summary>
        public bool IsGameplayRelevant
        {
            get { return !IsStatic && !IsIgnoredByThreshold && !IsFailure; }
        }

        internal float InvMass { get { return _isStatic ? 0f : _invMassDynamic; } }
        internal float InvInertia { get { return _isStatic ? 0f : _invInertiaDynamic; } }

        /// <summary>Adds a force that acts over the next step only.</summary>
        public void ApplyForce(Vector2 force)
        {
            _force += force;
        }

        /// <summary>Adds a force at a body-local point (giving torque) for the next step only.</summary>
        public void ApplyForceAtLocalPoint(Vector2 force, Vector2 localPoint)
        {
            ApplyForceAtOffset(force, Rotate(localPoint, Rotation));
        }

        internal void ApplyForceAtOffset(Vector2 force, Vector2 worldOffset)
        {
            _force += force;
            _torque += worldOffset.X * force.Y - worldOffset.Y * force.X;
        }

        /// <summary>Changes the angular velocity at once by impulse / moment of inertia.</summary>
        public void ApplyAngularImpulse(float impulse)
        {
            _angularVelocity += impulse * InvInertia;
        }

        public void GetVelocityAtWorldPoint(ref Vector2 worldPoint, out Vector2 velocity)
        {
            velocity = VelocityAt(worldPoint - Position, false);
        }

        public Vector2 GetWorldPosition(Vector2 localPosition)
        {
            return Position + Rotate(localPosition, Rotation);
        }

        public Vector2 GetLocalPosition(Vector2 worldPosition)
        {
            return Rotate(worldPosition - Position, -Rotation);
        }

        internal static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }

        /// <summary>Velocity of the point at world offset r from Position (with bias: the position-correcting pseudo velocity).</summary>
        internal Vector2 VelocityAt(Vector2 r, bool bias)
        {
            float w = bias ? _biasAngularVelocity : _angularVelocity;
            return (bias ? _biasVelocity : _linearVelocity) + new Vector2(-w * r.Y, w * r.X);
        }

        internal void ApplyImpulse(Vector2 impulse, Vector2 r, bool bias)
        {
            if (_isStatic)
                return;
            float dw = _invInertiaDynamic * (r.X * impulse.Y - r.Y * impulse.X);
            if (bias)
            {
                _biasVelocity += impulse * _invMassDynamic;
                _biasAngularVelocity += dw;
            }
            else
            {
                _linearVelocity += impulse * _invMassDynamic;
                _angularVelocity += dw;
            }
        }

        internal void ApplyAngularImpulse(float impulse, bool bias)
        {
            if (_isStatic)
                return;
            if (bias)
                _biasAngularVelocity += impulse * _invInertiaDynamic;
            else
                _angularVelocity += impulse * _invInertiaDynamic;
        }

        internal float AngularVelocity(bool bias)
        {
            return bias ? _biasAngularVelocity : _angularVelocity;
        }

        /// <summary>Gravity and the accumulated force act over the step; the force is then cleared.</summary>
        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            if (!_isStatic)
            {
                _linearVelocity += (gravity + _force * _invMassDynamic) * dt;
                _angularVelocity += _torque * _invInertiaDynamic * dt;
            }
            _force = Vector2.Zero;
            _torque = 0f;
            _biasVelocity = Vector2.Zero;
            _biasAngularVelocity = 0f;
        }

        internal void IntegratePosition(float dt)
        {
            if (_isStatic)
                return;
            Position += (_linearVelocity + _biasVelocity) * dt;
            Rotation += (_angularVelocity + _biasAngularVelocity) * dt;
        }
    }

    /// <summary>A chain: link bodies from start to end, joined by revolute joints.</summary>
    public class Path
    {
        readonly List<Body> _bodies = new List<Body>();
        readonly float _linkWidth, _linkHeight;

        internal Path(float linkWidth, float linkHeight)
        {
            _linkWidth = linkWidth;
            _linkHeight = linkHeight;
        }

        public List<Body> Bodies { get { return _bodies; } }

        /// <summary>Gives each link a rectangle geom of the link size.</summary>
        public void CreateGeoms(PhysicsSimulator physicsSimulator, float collisionGridSize)
        {
            foreach (Body body in _bodies)
                GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, body, _linkWidth, _linkHeight);
        }
    }
}

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Holds an anchor point of two bodies together (a missing body is the world). Bodies joined
    /// this way do not collide with each other. The error is the anchors' separation plus the
    /// drift the joint prevented over the last step (so a hit or a blast strains it); past
    /// Breakpoint the joint leaves the simulator and raises Broke.
    /// </summary>
    public abstract class Joint
    {
        const float JointBiasFactor = 0.2f;

        internal readonly Body Body1, Body2;
        readonly Vector2 _localAnchor1, _localAnchor2;
        readonly bool _keepsAngle;
        readonly float _referenceAngle;
        Vector2 _r1, _r2, _impulse, _bias;
        float _m11, _m12, _m22, _angularMass, _angularImpulse, _angularBias;

        public event EventHandler Broke;

        internal Joint(Body body1, Body body2, Vector2 worldAnchor, bool keepsAngle)
        {
            Body1 = body1 ?? new Body(0f, 0f) { IsStatic = true };
            Body2 = body2 ?? new Body(0f, 0f) { IsStatic = true };
            _localAnchor1 = Body1.GetLocalPosition(worldAnchor);
            _localAnchor2 = Body2.GetLocalPosition(worldAnchor);
            _keepsAngle = keepsAngle;
            _referenceAngle = Body2.Rotation - Body1.Rotation;
            Breakpoint = float.MaxValue;
        }

        /// <summary>Error (px) beyond which the joint breaks.</summary>
        public float Breakpoint { get; set; }

        internal void OnBroke()
        {
            if (Broke != null)
                Broke(this, EventArgs.Empty);
        }

        /// <summary>Prepares the step and warm starts; false when the joint has broken.</summary>
        internal bool PreStep(float invDt)
        {
            _r1 = Body.Rotate(_localAnchor1, Body1.Rotation);
            _r2 = Body.Rotate(_localAnchor2, Body2.Rotation);
            Vector2 error = Body2.Position + _r2 - Body1.Position - _r1;
            float m = Body1.InvMass + Body2.InvMass, i1 = Body1.InvInertia, i2 = Body2.InvInertia;
            float k11 = m + i1 * _r1.Y * _r1.Y + i2 * _r2.Y * _r2.Y;
            float k12 = -i1 * _r1.X * _r1.Y - i2 * _r2.X * _r2.Y;
            float k22 = m + i1 * _r1.X * _r1.X + i2 * _r2.X * _r2.X;
            // The strain: how far the last step's impulse kept the anchors from drifting apart.
            Vector2 strain = new Vector2(k11 * _impulse.X + k12 * _impulse.Y, k12 * _impulse.X + k22 * _impulse.Y) / invDt;
            if (error.Length() + strain.Length() > Breakpoint)
                return false;

            float det = k11 * k22 - k12 * k12;
            float invDet = det > 1e-12f ? 1f / det : 0f;
            _m11 = k22 * invDet;
            _m12 = -k12 * invDet;
            _m22 = k11 * invDet;
            _bias = -JointBiasFactor * invDt * error;
            _angularMass = _keepsAngle && i1 + i2 > 0f ? 1f / (i1 + i2) : 0f;
            _angularBias = -JointBiasFactor * invDt * (Body2.Rotation - Body1.Rotation - _referenceAngle);

            Body1.ApplyImpulse(-_impulse, _r1, false);
            Body2.ApplyImpulse(_impulse, _r2, false);
            Body1.ApplyAngularImpulse(-_angularImpulse, false);
            Body2.ApplyAngularImpulse(_angularImpulse, false);
            return true;
        }

        /// <summary>One pass: velocities, or with bias the position-correcting pseudo velocities.</summary>
        internal void Solve(bool bias)
        {
            if (_angularMass > 0f)
            {
                float dw = Body2.AngularVelocity(bias) - Body1.AngularVelocity(bias);
                float angular = _angularMass * ((bias ? _angularBias : 0f) - dw);
                if (!bias)
                    _angularImpulse += angular;
                Body1.ApplyAngularImpulse(-angular, bias);
                Body2.ApplyAngularImpulse(angular, bias);
            }
            Vector2 dv = (bias ? _bias : Vector2.Zero) - (Body2.VelocityAt(_r2, bias) - Body1.VelocityAt(_r1, bias));
            Vector2 impulse = new Vector2(_m11 * dv.X + _m12 * dv.Y, _m12 * dv.X + _m22 * dv.Y);
            if (!bias)
                _impulse += impulse;
            Body1.ApplyImpulse(-impulse, _r1, bias);
            Body2.ApplyImpulse(impulse, _r2, bias);
        }
    }

    public class RevoluteJoint : Joint
    {
        internal RevoluteJoint(Body body1, Body body2, Vector2 worldAnchor)
            : base(body1, body2, worldAnchor, false)
        {
        }
    }

    /// <summary>Pins a body to a world point; the body may turn about it.</summary>
    public class FixedRevoluteJoint : Joint
    {
        internal FixedRevoluteJoint(Body body, Vector2 worldAnchor)
            : base(body, null, worldAnchor, false)
        {
        }
    }

    /// <summary>Holds two bodies rigidly together; a null body is the world.</summary>
    public class WeldJoint : Joint
    {
        public WeldJoint(Body body1, Body body2, Vector2 worldAnchor)
            : base(body1, body2, worldAnchor, true)
        {
        }
    }
}

namespace FarseerGames.FarseerPhysics.Dynamics.Springs
{
    /// <summary>
    /// Pulls a body-local point towards a world point with force k * stretch, damped along the
    /// spring; its rest length is 0. It does not break by itself: the caller reads SpringError
    /// against Breakpoint.
    /// </summary>
    public class FixedLinearSpring
    {
        readonly Body _body;
        readonly Vector2 _bodyAttachPoint;
        readonly float _springConstant, _dampingConstant;

        internal FixedLinearSpring(Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            _body = body;
            _bodyAttachPoint = bodyAttachPoint;
            WorldAttachPoint = worldAttachPoint;
            _springConstant = springConstant;
            _dampingConstant = dampingConstant;
            Breakpoint = float.MaxValue;
        }

        public Body Body { get { return _body; } }
        public Vector2 BodyAttachPoint { get { return _bodyAttachPoint; } }
        public Vector2 WorldAttachPoint { get; set; }
        public float Breakpoint { get; set; }
        /// <summary>The stretch (px) at the last step.</summary>
        public float SpringError { get; private set; }
        public bool IsDisposed { get; private set; }

        /// <summary>The spring stops acting and leaves the simulator at the next step.</summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        internal void ApplyForce()
        {
            Vector2 r = Body.Rotate(_bodyAttachPoint, _body.Rotation);
            Vector2 stretch = _body.Position + r - WorldAttachPoint;
            SpringError = stretch.Length();
            if (SpringError < 1e-4f)
                return;
            Vector2 direction = stretch / SpringError;
            float speed = Vector2.Dot(_body.VelocityAt(r, false), direction);
            _body.ApplyForceAtOffset(-(_springConstant * SpringError + _dampingConstant * speed) * direction, r);
        }
    }
}
