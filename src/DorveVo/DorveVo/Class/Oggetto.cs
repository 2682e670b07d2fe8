/*
 * Holds the mutable state of one sprite: its texture, centre position, heading in radians, speed
 * in pixels per frame, tint, alive flag and remaining lives.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace spazio
{
    public class Oggetto
    {
        public Texture2D texture = null;
        public Vector2 posizione = Vector2.Zero;
        public float direzione = 0.0f;
        public float velocità = 0.0f;
        public Vector2 origine = Vector2.Zero;
        public Color colore = Color.White;
        public bool vivo = false;
        public int vite = 2;
    }
}
