/*
 * Fires a volley of bullets on one activation, giving each bullet in the volley its own speed,
 * rotation offset and position offset from three parallel lists indexed by a cycling counter.
 * FireWeapon checks power and heat once, then calls the parameterless EmitBulletForced BulletCount
 * times. Each emission reads the list entries at CurrentBullet, falling back to the base Speed and
 * zero offsets when a list is null or too short. It then spends power, adds heat, and advances the
 * counter, wrapping it to zero at BulletCount. The counter persists between calls, so a volley cut
 * short resumes at the next index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace Yargis.Components
{
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Weapon Fire (Multi)",
        Description = "Fires multiple bullets when activated."
    )]
    public class MultiWeaponFire : WeaponFire
    {
        /// <summary>
        /// BulletCount is left at 0 here, so FireWeapon emits nothing until it is set.
        /// </summary>
        public MultiWeaponFire()
        {
            Name = CompNames.WEAPON_FIRE;
            CurrentBullet = 0;
            SpeedPerBullet = new List<float>();
            RotationOffsets = new List<Vector3>();
            PositionOffsets = new List<Vector3>();
        }

        public MultiWeaponFire(Entity bulletTemplate, int bulletCount) : base(bulletTemplate)
        {
            BulletCount = bulletCount;
            SpeedPerBullet = new List<float>();
            RotationOffsets = new List<Vector3>();
            PositionOffsets = new List<Vector3>();
        }

        /// <summary>
        /// The lists are copied into new List instances, so editing a copy's offsets does not
        /// change the original. A null source list leaves the copy's list null, which
        /// EmitBulletForced tolerates.
        /// </summary>
        public MultiWeaponFire(MultiWeaponFire toCopy) : base(toCopy)
        {
            BulletCount = toCopy.BulletCount;
            CurrentBullet = toCopy.CurrentBullet;
            if (toCopy.SpeedPerBullet != null)
            {
                SpeedPerBullet = new List<float>(toCopy.SpeedPerBullet);
            }
            if (toCopy.RotationOffsets != null)
            {
                RotationOffsets = new List<Vector3>(toCopy.RotationOffsets);
            }
            if (toCopy.PositionOffsets != null)
            {
                PositionOffsets = new List<Vector3>(toCopy.PositionOffsets);
            }
        }

        private int bulletCount;
        public int BulletCount
        {
            get { return bulletCount; }
            set { bulletCount = value; }
        }

        private List<float> speedPerBullet;
        public List<float> SpeedPerBullet
        {
            get { return speedPerBullet; }
            set { speedPerBullet = value; }
        }

        private List<Vector3> rotationOffsets;
        public List<Vector3> RotationOffsets
        {
            get { return rotationOffsets; }
            set { rotationOffsets = value; }
        }

        private List<Vector3> positionOffsets;
        public List<Vector3> PositionOffsets
        {
            get { return positionOffsets; }
            set { positionOffsets = value; }
        }

        /// <summary>
        /// Index of the next bullet within the volley, from 0 up to BulletCount - 1.
        /// </summary>
        private int currentBullet;
        [Browsable(false)]
        public int CurrentBullet
        {
            get { return currentBullet; }
            set { currentBullet = value; }
        }

        public override void FireWeapon()
        {
            // Power and heat are checked once before the loop, not before each bullet.
            if (HasEnoughPower && IsCoolEnough)
            {
                for (int i = 0; i < BulletCount; i++)
                {
                    EmitBulletForced();
                }
            }
        }

        /// <summary>
        /// When networkReal is false, the shot is sent to the network after the bullet is added
        /// locally.
        /// </summary>
        public override Entity EmitBulletForced(bool networkReal)
        {
            // A child entity, such as a turret, fires from its parent's world component.
            Entity shooter = Owner;
            if (shooter.Parent != null)
            {
                shooter = shooter.Parent;
            }
            WorldComponent ownerWorld = shooter.GetComp<WorldComponent>();
            if (ownerWorld != null)
            {
                Entity bullet = Bullet.CreateInstance();
                // The bullet belongs to the weapon owner's owner and takes its team when that
                // owner exists.
                bullet.Owner = Owner.Owner;
                if (bullet.Owner != null)
                {
                    bullet.Team = bullet.Owner.Team;
                }
                WorldComponent bulletWorld = bullet.GetComp<WorldComponent>();
                if (bulletWorld != null)
                {
                    float bulletSpeed = Speed;
                    // Example: SpeedPerBullet {10, 20} with BulletCount 3 gives speeds 10, 20,
                    // then the base Speed for the third bullet.
                    if (SpeedPerBullet != null && CurrentBullet < SpeedPerBullet.Count)
                    {
                        bulletSpeed = SpeedPerBullet[CurrentBullet];
                    }
                    Vector3 rotationOffset = Vector3.Zero;
                    if (RotationOffsets != null && CurrentBullet < RotationOffsets.Count)
                    {
                        rotationOffset = RotationOffsets[CurrentBullet];
                    }
                    Vector3 positionOffset = Vector3.Zero;
                    if (PositionOffsets != null && CurrentBullet < PositionOffsets.Count)
                    {
                        positionOffset = PositionOffsets[CurrentBullet];
                    }
                    GameplayHelp.SetFiringSpeed(ownerWorld, bulletWorld, bulletSpeed, rotationOffset, positionOffset);
                    TakePower();
                    GenerateHeat();
                    // Example: BulletCount 3 gives the sequence 0, 1, 2, 0.
                    CurrentBullet++;
                    if (CurrentBullet >= BulletCount)
                    {
                        CurrentBullet = 0;
                    }
                    Global.Objects.Add(bullet);
                    if (!networkReal)
                    {
                        Yargis.Network.TransmitNetworkGame.SendWeaponFire2(Owner, Owner, bullet);
                    }
                    return bullet;
                }
            }
            // Reached when the shooter or the bullet has no WorldComponent; no power is taken, no
            // heat is added and the counter is unchanged.
            return null;
        }

        public override IEntityComponent Copy()
        {
            return new MultiWeaponFire(this);
        }
    }
}
