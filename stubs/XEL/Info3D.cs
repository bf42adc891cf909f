// Stand-in for XEL's 3D placement value (the engine library XEL can't be had): location, orientation,
// scale, velocity and rotation speed of an object, with its world matrix and per-frame movement (real math);
// packs itself into a short text for network messages. Saved (JSON) through its fields only.
using System;
using System.Globalization;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace XEL
{
    public class Info3D : PlazSharp.Network.Server.INetworkPackable
    {
        public Vector3 location;
        public Quaternion orientation = Quaternion.Identity;
        public Vector3 scale = Vector3.One;
        public Vector3 velocity;
        /// <summary>Radians per second about the X, Y and Z axes.</summary>
        public Vector3 rotationSpeed;

        public Info3D() { }

        public Info3D(Info3D toCopy)
        {
            CopyFrom(toCopy);
        }

        public Info3D(Vector3 location, Quaternion orientation)
        {
            this.location = location;
            this.orientation = orientation;
        }

        /// <summary>A new placement that changes nothing: at the origin, unrotated, scale 1, still.</summary>
        public static Info3D Zero { get { return new Info3D(); } }

        [IgnoreDataMember]
        public Vector3 Location { get { return location; } set { location = value; } }

        [IgnoreDataMember]
        public Quaternion Orientation { get { return orientation; } set { orientation = value; } }

        [IgnoreDataMember]
        public Vector3 Scale { get { return scale; } set { scale = value; } }

        [IgnoreDataMember]
        public Vector3 Velocity { get { return velocity; } set { velocity = value; } }

        [IgnoreDataMember]
        public Vector3 RotationSpeed { get { return rotationSpeed; } set { rotationSpeed = value; } }

        /// <summary>
        /// The orientation as angles in radians about the X (pitch), Y (yaw) and Z (roll) axes, as in
        /// Quaternion.CreateFromYawPitchRoll(Y, X, Z).
        /// </summary>
        [IgnoreDataMember]
        public Vector3 Rotation
        {
            get
            {
                Matrix m = Matrix.CreateFromQuaternion(orientation);
                float pitch = (float)Math.Asin(MathHelper.Clamp(-m.M32, -1f, 1f));
                float yaw = (float)Math.Atan2(m.M31, m.M33);
                float roll = (float)Math.Atan2(m.M12, m.M22);
                return new Vector3(pitch, yaw, roll);
            }
            set { orientation = Quaternion.CreateFromYawPitchRoll(value.Y, value.X, value.Z); }
        }

        /// <summary>Rotation in degrees.</summary>
        [IgnoreDataMember]
        public Vector3 RotationInDegrees
        {
            get
            {
                Vector3 r = Rotation;
                return new Vector3(MathHelper.ToDegrees(r.X), MathHelper.ToDegrees(r.Y), MathHelper.ToDegrees(r.Z));
            }
            set { Rotation = new Vector3(MathHelper.ToRadians(value.X), MathHelper.ToRadians(value.Y), MathHelper.ToRadians(value.Z)); }
        }

        /// <summary>Length of the velocity. Setting it keeps the direction (or, when still, moves along the facing +X).</summary>
        [IgnoreDataMember]
        public float Speed
        {
            get { return velocity.Length(); }
            set
            {
                Vector3 direction = SpeedIsZero ? Vector3.Transform(Vector3.Right, orientation) : Vector3.Normalize(velocity);
                velocity = direction * value;
            }
        }

        [IgnoreDataMember]
        public bool SpeedIsZero { get { return velocity == Vector3.Zero; } }

        /// <summary>Scale, then rotation, then translation.</summary>
        [IgnoreDataMember]
        public Matrix Matrix
        {
            get { return Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(location); }
        }

        public void CopyFrom(Info3D other)
        {
            location = other.location;
            orientation = other.orientation;
            scale = other.scale;
            velocity = other.velocity;
            rotationSpeed = other.rotationSpeed;
        }

        /// <summary>Moves by the velocity and turns by the rotation speed for the given seconds.</summary>
        public void UpdateAll(float seconds)
        {
            location += velocity * seconds;
            if (rotationSpeed != Vector3.Zero)
            {
                Vector3 turn = rotationSpeed * seconds;
                orientation = Quaternion.Normalize(Quaternion.CreateFromYawPitchRoll(turn.Y, turn.X, turn.Z) * orientation);
            }
        }

        /// <summary>
        /// Combines two placements: locations, velocities and rotation speeds add, scales multiply,
        /// and the rotations follow each other (a's, then b's).
        /// </summary>
        public static Info3D operator +(Info3D a, Info3D b)
        {
            return new Info3D
            {
                location = a.location + b.location,
                orientation = b.orientation * a.orientation,
                scale = a.scale * b.scale,
                velocity = a.velocity + b.velocity,
                rotationSpeed = a.rotationSpeed + b.rotationSpeed,
            };
        }

        /// <summary>
        /// This placement with a local adjustment applied inside it: the adjustment's location is
        /// scaled and rotated into this placement, its rotation comes before this one's, scales multiply.
        /// Velocity and rotation speed stay this placement's.
        /// </summary>
        public Info3D Adjust(Info3D adjust)
        {
            return new Info3D
            {
                location = location + Vector3.Transform(adjust.location * scale, orientation),
                orientation = orientation * adjust.orientation,
                scale = scale * adjust.scale,
                velocity = velocity,
                rotationSpeed = rotationSpeed,
            };
        }

        public static Info3D Lerp(Info3D a, Info3D b, float amount)
        {
            return new Info3D
            {
                location = Vector3.Lerp(a.location, b.location, amount),
                orientation = Quaternion.Lerp(a.orientation, b.orientation, amount),
                scale = Vector3.Lerp(a.scale, b.scale, amount),
                velocity = Vector3.Lerp(a.velocity, b.velocity, amount),
                rotationSpeed = Vector3.Lerp(a.rotationSpeed, b.rotationSpeed, amount),
            };
        }

        public static Info3D FromLocation(Vector3 location) { return new Info3D { location = location }; }

        public static Info3D FromLocation(float x, float y, float z) { return FromLocation(new Vector3(x, y, z)); }

        /// <summary>A depth offset: the location (0, 0, z).</summary>
        public static Info3D FromLocation(float z) { return FromLocation(new Vector3(0f, 0f, z)); }

        /// <summary>Only the location of another placement.</summary>
        public static Info3D FromLocation(Info3D other) { return FromLocation(other.location); }

        public static Info3D FromScale(float scale) { return new Info3D { scale = new Vector3(scale) }; }

        public static Info3D FromScale(float x, float y, float z) { return new Info3D { scale = new Vector3(x, y, z) }; }

        public static Info3D FromRotationDegrees(float x, float y, float z)
        {
            return new Info3D { RotationInDegrees = new Vector3(x, y, z) };
        }

        public static Info3D FromRotationSpeed(Vector3 radiansPerSecond) { return new Info3D { rotationSpeed = radiansPerSecond }; }

        /// <summary>Moving at speed along the direction of angle (radians) in the XY plane.</summary>
        public static Info3D FromVelocity(float angle, float speed)
        {
            return new Info3D { velocity = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f) * speed };
        }

        /// <summary>The location, scale and orientation a world matrix (scale, rotation, translation) holds.</summary>
        public static Info3D FromMatrix(Matrix m)
        {
            var right = new Vector3(m.M11, m.M12, m.M13);
            var up = new Vector3(m.M21, m.M22, m.M23);
            var back = new Vector3(m.M31, m.M32, m.M33);
            var s = new Vector3(right.Length(), up.Length(), back.Length());
            var rotation = Matrix.Identity;
            if (s.X != 0 && s.Y != 0 && s.Z != 0)
            {
                rotation.M11 = m.M11 / s.X; rotation.M12 = m.M12 / s.X; rotation.M13 = m.M13 / s.X;
                rotation.M21 = m.M21 / s.Y; rotation.M22 = m.M22 / s.Y; rotation.M23 = m.M23 / s.Y;
                rotation.M31 = m.M31 / s.Z; rotation.M32 = m.M32 / s.Z; rotation.M33 = m.M33 / s.Z;
            }
            return new Info3D
            {
                location = new Vector3(m.M41, m.M42, m.M43),
                scale = s,
                orientation = Quaternion.CreateFromRotationMatrix(rotation),
            };
        }

        /// <summary>The 16 numbers (location, orientation, scale, velocity, rotation speed), comma-separated, invariant culture.</summary>
        public string ToNetworkPackedString()
        {
            float[] v =
            {
                location.X, location.Y, location.Z,
                orientation.X, orientation.Y, orientation.Z, orientation.W,
                scale.X, scale.Y, scale.Z,
                velocity.X, velocity.Y, velocity.Z,
                rotationSpeed.X, rotationSpeed.Y, rotationSpeed.Z,
            };
            var parts = new string[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                parts[i] = v[i].ToString("R", CultureInfo.InvariantCulture);
            }
            return string.Join(",", parts);
        }

        public static Info3D FromNetworkPackedString(string packed)
        {
            string[] parts = packed.Split(',');
            var v = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                v[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return new Info3D
            {
                location = new Vector3(v[0], v[1], v[2]),
                orientation = new Quaternion(v[3], v[4], v[5], v[6]),
                scale = new Vector3(v[7], v[8], v[9]),
                velocity = new Vector3(v[10], v[11], v[12]),
                rotationSpeed = new Vector3(v[13], v[14], v[15]),
            };
        }

        public override string ToString()
        {
            return string.Format("{{Location:{0} Rotation:{1} Scale:{2} Velocity:{3}}}", location, RotationInDegrees, scale, velocity);
        }
    }
}
