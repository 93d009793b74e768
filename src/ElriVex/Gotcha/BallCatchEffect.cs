/*
 * Plays a particle burst when a ball catches: Play moves the effect onto the Gotcha layer,
 * recolors the four particle systems for the ball type if one is given, and starts the Animator
 * through its Start trigger. A null type keeps the colors already set on the particle systems.
 */
using System;
using ElriVex.Component;
using Gen;
using UnityEngine;

namespace ElriVex.Gotcha
{
    public class BallCatchEffect : MonoBehaviour
    {
        public ParticleSystem Glow;
        public ParticleSystem Circles;
        public ParticleSystem Stars;
        public ParticleSystem SmallStars;

        public void Play(ItemType? type)
        {
            gameObject.SetLayersRecursively("Gotcha");
            if (type.HasValue)
            {
                ChangeColor(type.Value);
            }
            GetComponent<Animator>().SetTrigger("Start");
        }

        /// <summary>
        /// Each ball type sets the glow and the small stars to one color and the circles and the
        /// stars to a range; any other item type throws.
        /// </summary>
        private void ChangeColor(ItemType type)
        {
            switch (type)
            {
                case ItemType.MAGIC_BALL_SIMPLE:
                    SetColor(Glow, 0xFFA30F37);
                    SetColorRange(Circles, 0xFFC80CFF, 0xFF920BFF);
                    SetColorRange(Stars, 0xFF5F0DFF, 0xFFBB17FF);
                    SetColor(SmallStars, 0xFFA651FF);
                    break;
                case ItemType.MAGIC_BALL_NORMAL:
                    SetColor(Glow, 0x13BCFF37);
                    SetColorRange(Circles, 0x0A95FFFF, 0x0B31FFFF);
                    SetColorRange(Stars, 0x5324FFFF, 0x6971FFFF);
                    SetColor(SmallStars, 0x1E74FFFF);
                    break;
                case ItemType.MAGIC_BALL_GOOD:
                    SetColor(Glow, 0xFF01C437);
                    SetColorRange(Circles, 0xF70AFFFF, 0x5C0BFFFF);
                    SetColorRange(Stars, 0xFF00DEFF, 0xFF69D1FF);
                    SetColor(SmallStars, 0xFF1EF6FF);
                    break;
                default:
                    throw new Exception("Has to be only ball type, not " + type);
            }
        }

        private static void SetColor(ParticleSystem ps, UInt32 color)
        {
            // main is a struct, but its properties write through to the particle system, so
            // setting a value on the local copy takes effect.
            var main = ps.main;
            main.startColor = new ParticleSystem.MinMaxGradient(color.UintToColor());
        }

        private static void SetColorRange(ParticleSystem ps, UInt32 min, UInt32 max)
        {
            var main = ps.main;
            // With two colors, the gradient gives each particle a start color picked between min
            // and max.
            main.startColor = new ParticleSystem.MinMaxGradient(min.UintToColor(), max.UintToColor());
        }
    }
}
