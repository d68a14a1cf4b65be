/*
 * Plain data holder for a creature's sprite: its sprite and sheet names, centre point, animation
 * numbers for spawn, idle, walk, attack and special moves, the frames that mark a hit, special or
 * stomp, and two draw-order values.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace AlroZa.Creatures
{
    class AnimationProfile
    {
        public Vector2 Center { get; set; }
        public short SpawnAnimation { get; set; }
        public short IdleAnimation { get; set; }
        public short WalkingAnimation { get; set; }
        public short AttackAnimation { get; set; }
        public Byte HitFrame { get; set; }
        public short SpecialAnimation { get; set; }
        public Byte SpecialFrame { get; set; }
        public List<Byte> StompFrames { get { return stompFrames_; } set { stompFrames_ = value; } }
        /// <summary>
        /// Starts as an empty list, so StompFrames returns a list unless something later assigns
        /// null to it.
        /// </summary>
        private List<Byte> stompFrames_ = new List<byte>();

        public string SpriteName { get; set; }
        public string SpriteSheet { get; set; }
        public int CurrentDrawOrder { get; set; }
        public int DrawOrder { get; set; }
    }
}
