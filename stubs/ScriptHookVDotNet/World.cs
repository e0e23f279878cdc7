// Stand-in for the game's world, entities and cameras (ScriptHookVDotNet), which cannot run here.
// Entities are points; every entity faces +Y.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    public class Model
    {
        string strName;

        public Model(string name)
        {
            strName = name;
        }

        public override string ToString()
        {
            return strName;
        }
    }

    public class Entity
    {
        public Vector3 Position;
        public Model Model;

        public Entity(Vector3 position, Model model)
        {
            Position = position;
            Model = model;
        }

        /// <summary>
        /// Offset X is to the right, Y ahead and Z up of the entity.
        /// </summary>
        public Vector3 GetOffsetInWorldCoords(Vector3 offset)
        {
            return new Vector3(Position.X + offset.X, Position.Y + offset.Y, Position.Z + offset.Z);
        }
    }

    public class Ped : Entity
    {
        public Boolean IsOnFoot = true;
        public Boolean IsInMeleeCombat;
        public Boolean IsStealthMoving;

        public Ped(Vector3 position) : base(position, new Model("Ped"))
        {
        }
    }

    public class Vehicle : Entity
    {
        public Vehicle(Vector3 position) : base(position, new Model("Vehicle"))
        {
        }
    }

    public enum Bone
    {
    }

    [Flags]
    public enum IntersectOptions
    {
        Map = 1,
        Objects = 2,
        Peds1 = 4
    }

    public struct RaycastResult
    {
        public Entity HitEntity;

        public Boolean DitHitAnything
        {
            get
            {
                return HitEntity != null;
            }
        }
    }

    public enum CameraShake
    {
        Hand
    }

    public class Camera
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public float FieldOfView;
        public Entity PointAtEntity;
        public CameraShake ShakeType;
        public float ShakeAmplitude;

        public void PointAt(Entity target)
        {
            PointAtEntity = target;
        }

        public void Shake(CameraShake shakeType, float amplitude)
        {
            ShakeType = shakeType;
            ShakeAmplitude = amplitude;
        }
    }

    public static class World
    {
        /// <summary>
        /// How close a ray must pass to an entity to hit it.
        /// </summary>
        const float fHitRadius = 0.3F;

        /// <summary>
        /// Every entity the host laid out, apart from the player's character.
        /// </summary>
        public static List<Entity> Entities = new List<Entity>();

        /// <summary>
        /// The camera the game renders through; null is the gameplay camera.
        /// </summary>
        public static Camera RenderingCamera;

        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fov)
        {
            return new Camera { Position = position, Rotation = rotation, FieldOfView = fov };
        }

        public static Ped[] GetNearbyPeds(Ped ped, float radius)
        {
            List<Ped> lsPeds = new List<Ped>();

            foreach (Entity _entity in Entities)
            {
                if (_entity is Ped && _entity != ped && Distance(_entity.Position, ped.Position) <= radius)
                {
                    lsPeds.Add((Ped)_entity);
                }
            }

            return lsPeds.ToArray();
        }

        public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectOptions options)
        {
            return Raycast(source, target, options, null);
        }

        /// <summary>
        /// Hits the entity nearest the source that the segment passes close to: peds for Peds1,
        /// entities that are not peds for Map and Objects.
        /// </summary>
        public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectOptions options, Entity ignoreEntity)
        {
            RaycastResult rrResult = new RaycastResult();
            float fNearest = float.MaxValue;
            Vector3 v3Ray = new Vector3(target.X - source.X, target.Y - source.Y, target.Z - source.Z);
            float fLengthSquared = Dot(v3Ray, v3Ray);

            foreach (Entity _entity in Entities)
            {
                Boolean bWanted = _entity is Ped ? (options & IntersectOptions.Peds1) != 0 : (options & (IntersectOptions.Map | IntersectOptions.Objects)) != 0;

                if (!bWanted || _entity == ignoreEntity)
                    continue;

                // Share of the segment at the point closest to the entity.
                Vector3 v3ToEntity = new Vector3(_entity.Position.X - source.X, _entity.Position.Y - source.Y, _entity.Position.Z - source.Z);
                float fAlong = fLengthSquared > 0.0F ? System.Math.Max(0.0F, System.Math.Min(1.0F, Dot(v3ToEntity, v3Ray) / fLengthSquared)) : 0.0F;
                Vector3 v3Closest = new Vector3(source.X + v3Ray.X * fAlong, source.Y + v3Ray.Y * fAlong, source.Z + v3Ray.Z * fAlong);

                if (Distance(v3Closest, _entity.Position) <= fHitRadius && fAlong < fNearest)
                {
                    fNearest = fAlong;
                    rrResult.HitEntity = _entity;
                }
            }

            return rrResult;
        }

        static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 v3Difference = new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
            return (float)System.Math.Sqrt(Dot(v3Difference, v3Difference));
        }
    }
}
