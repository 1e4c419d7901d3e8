// Stand-in for Farseer Physics 2.x (a modified build), which is not available: the factories the
// game calls, written from its calls. Each Create... with a simulator adds what it makes to it
// (taking effect at the next Update). See PhysicsSimulator.cs.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Factories
{
    public enum LinkType
    {
        RevoluteJoint
    }

    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        BodyFactory()
        {
        }

        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            Body body = CreateRectangleBody(width, height, mass);
            physicsSimulator.Add(body);
            return body;
        }

        /// <summary>A body that belongs to no simulator.</summary>
        public Body CreateRectangleBody(float width, float height, float mass)
        {
            return new Body(mass, mass * (width * width + height * height) / 12f);
        }

        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            Body body = new Body(mass, mass * radius * radius / 2f);
            physicsSimulator.Add(body);
            return body;
        }

        /// <summary>A body turning about the vertices' origin, with the polygon's moment of inertia there.</summary>
        public Body CreatePolygonBody(PhysicsSimulator physicsSimulator, Vertices vertices, float mass)
        {
            float area = 0f, second = 0f;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i], b = vertices[(i + 1) % vertices.Count];
                float cross = a.X * b.Y - a.Y * b.X;
                area += cross;
                second += cross * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b));
            }
            float inertia = Math.Abs(area) > 1e-4f ? mass * second / (6f * area) : mass;
            Body body = new Body(mass, inertia);
            physicsSimulator.Add(body);
            return body;
        }
    }

    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        GeomFactory()
        {
        }

        /// <summary>A rectangle centred on the body.</summary>
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            return Add(physicsSimulator, new Geom(body, Vertices.CreateSimpleRectangle(width, height), Vector2.Zero));
        }

        /// <summary>The polygon as given, in body coordinates.</summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, float collisionGridSize)
        {
            return Add(physicsSimulator, new Geom(body, vertices, Vector2.Zero));
        }

        /// <summary>
        /// The polygon re-centred on its centroid, turned by rotationOffset and placed at offset
        /// from the body. With offset = the centroid, the outline is the given vertices.
        /// </summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, Vector2 offset, float rotationOffset, float collisionGridSize)
        {
            Vector2 centroid = vertices.GetCentroid();
            List<Vector2> outline = new List<Vector2>();
            foreach (Vector2 v in vertices)
                outline.Add(Body.Rotate(v - centroid, rotationOffset) + offset);
            return Add(physicsSimulator, new Geom(body, outline, offset));
        }

        /// <summary>
        /// A regular polygon of numberOfEdges edges around offset, with flat edges at the top and
        /// bottom, so an unturned circle lands on an edge rather than balancing on a corner.
        /// </summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int numberOfEdges, Vector2 offset, float rotationOffset, float collisionGridSize)
        {
            List<Vector2> outline = new List<Vector2>();
            for (int i = 0; i < numberOfEdges; i++)
            {
                double angle = rotationOffset + Math.PI * (2 * i + 1) / numberOfEdges;
                outline.Add(offset + radius * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
            }
            return Add(physicsSimulator, new Geom(body, outline, offset));
        }

        static Geom Add(PhysicsSimulator physicsSimulator, Geom geom)
        {
            physicsSimulator.Add(geom);
            return geom;
        }
    }

    public class JointFactory
    {
        public static readonly JointFactory Instance = new JointFactory();

        JointFactory()
        {
        }

        public RevoluteJoint CreateRevoluteJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2, Vector2 initialAnchorPosition)
        {
            RevoluteJoint joint = new RevoluteJoint(body1, body2, initialAnchorPosition);
            physicsSimulator.Add(joint);
            return joint;
        }

        public FixedRevoluteJoint CreateFixedRevoluteJoint(PhysicsSimulator physicsSimulator, Body body, Vector2 anchor)
        {
            FixedRevoluteJoint joint = new FixedRevoluteJoint(body, anchor);
            physicsSimulator.Add(joint);
            return joint;
        }
    }

    public class SpringFactory
    {
        public static readonly SpringFactory Instance = new SpringFactory();

        SpringFactory()
        {
        }

        public FixedLinearSpring CreateFixedLinearSpring(PhysicsSimulator physicsSimulator, Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            FixedLinearSpring spring = new FixedLinearSpring(body, bodyAttachPoint, worldAttachPoint, springConstant, dampingConstant);
            physicsSimulator.Add(spring);
            return spring;
        }
    }

    public class ComplexFactory
    {
        public static readonly ComplexFactory Instance = new ComplexFactory();

        ComplexFactory()
        {
        }

        /// <summary>
        /// A chain from start to end: links of about linkWidth by linkHeight (each of mass
        /// mainBodyMass, turned along the chain) joined end to end by revolute joints, optionally
        /// pinned to the world at either end. Geoms come from Path.CreateGeoms.
        /// </summary>
        public Path CreateChain(PhysicsSimulator physicsSimulator, Vector2 start, Vector2 end, float linkWidth, float linkHeight, float mainBodyMass, bool pinStart, bool pinEnd, LinkType type, bool isIgnoredByThreshold)
        {
            Vector2 direction = end - start;
            float length = direction.Length();
            int count = Math.Max(1, (int)Math.Round(length / linkWidth));
            float spacing = length / count;
            direction /= length;
            Path path = new Path(spacing, linkHeight);
            for (int i = 0; i < count; i++)
            {
                Body link = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, spacing, linkHeight, mainBodyMass);
                link.Position = start + direction * spacing * (i + 0.5f);
                link.Rotation = (float)Math.Atan2(direction.Y, direction.X);
                link.IsIgnoredByThreshold = isIgnoredByThreshold;
                path.Bodies.Add(link);
                if (i > 0)
                    JointFactory.Instance.CreateRevoluteJoint(physicsSimulator, path.Bodies[i - 1], link, start + direction * spacing * i);
            }
            if (pinStart)
                JointFactory.Instance.CreateFixedRevoluteJoint(physicsSimulator, path.Bodies[0], start);
            if (pinEnd)
                JointFactory.Instance.CreateFixedRevoluteJoint(physicsSimulator, path.Bodies[count - 1], end);
            return path;
        }
    }
}
