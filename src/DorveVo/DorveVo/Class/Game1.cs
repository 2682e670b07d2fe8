/*
 * Runs a fullscreen wrap-around shooter. LoadContent builds the background, the ship, a single
 * missile and four targets as Oggetto instances. Update steers the ship from the keyboard, moves
 * every live object and resolves missile hits, and Draw paints what is alive. All objects share
 * one playfield of the preferred back buffer size, which inSchermo uses to wrap positions to the
 * opposite edge. The game exits on Escape, on the gamepad Back button, or once no target is alive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace spazio
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Oggetto sfondo = new Oggetto();
        Oggetto nave = new Oggetto();
        Oggetto sparo = new Oggetto();
        /// <summary>
        /// Targets start alive with two lives each. Once a target's vivo flag is cleared, it is no
        /// longer moved, hit or drawn.
        /// </summary>
        Oggetto[] bersagli = new Oggetto[4];
        Random random = new Random();

        KeyboardState tastiera = new KeyboardState();
        /// <summary>
        /// Keyboard state from the previous frame, saved at the end of Update so a fresh Space
        /// press can be told apart from a held key.
        /// </summary>
        KeyboardState tastieraPrecedente = new KeyboardState();



        public Game1()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

        }

        protected override void Initialize()
        {
            // These preferred sizes also serve as the playfield bounds, since inSchermo and target
            // spawning read them instead of the actual viewport.
            graphics.PreferredBackBufferWidth = 1440;
            graphics.PreferredBackBufferHeight = 900;
            graphics.IsFullScreen = true;
            graphics.ApplyChanges();
            

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            sfondo.texture = Content.Load<Texture2D>("bg");
            sfondo.posizione = Vector2.Zero;

            nave.texture = Content.Load<Texture2D>("nave");
            nave.posizione = new Vector2(100, 100);
            // An origin at the texture centre makes posizione the sprite's centre for drawing and
            // rotation, and collisione reuses its X as the hit radius.
            nave.origine = new Vector2(nave.texture.Width / 2, nave.texture.Height / 2);

            sparo.texture = Content.Load<Texture2D>("missile");
            sparo.origine = new Vector2(sparo.texture.Width / 2, sparo.texture.Height / 2);

            for (int i = 0; i < bersagli.Length; i++)
            {
                bersagli[i] = new Oggetto();
                bersagli[i].texture = Content.Load<Texture2D>("bener");
                bersagli[i].origine = new Vector2(bersagli[i].texture.Width / 2, bersagli[i].texture.Height / 2);
                // Each target spawns anywhere in the 1440 by 900 area with a heading between 0 and
                // 2π radians and an integer speed of 7 to 11, because Random.Next excludes its
                // upper bound.
                bersagli[i].posizione = new Vector2((float)(random.NextDouble() * graphics.PreferredBackBufferWidth), (float)(random.NextDouble() * graphics.PreferredBackBufferHeight));
                bersagli[i].vivo = true;
                bersagli[i].direzione = (float)(random.NextDouble() * (Math.PI * 2));
                bersagli[i].velocità = random.Next(7, 12);
            }
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Draws the sprite at its own texture size, rotated by direzione around origine and tinted
        /// by colore, so posizione ends up at the sprite's centre.
        /// </summary>
        public void disegnatore(Oggetto forma)
        {
            Rectangle rect = new Rectangle((int)forma.posizione.X, (int)forma.posizione.Y, forma.texture.Width, forma.texture.Height);
            spriteBatch.Draw(forma.texture, rect, null, forma.colore, forma.direzione, forma.origine, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Wraps a shape that has left the playfield to the opposite edge and reports whether any
        /// wrap happened. For example, X = -3 becomes 1440 and the result is true, while a point
        /// exactly on an edge is left alone.
        /// </summary>
        public bool inSchermo(Oggetto forma)
        {
            bool ritorno = false;

            if (forma.posizione.X < 0)
            {
                ritorno = true;
                forma.posizione.X = graphics.PreferredBackBufferWidth;
            }
            if (forma.posizione.Y < 0)
            {
                ritorno = true;
                forma.posizione.Y = graphics.PreferredBackBufferHeight;
            }
            if (forma.posizione.X > graphics.PreferredBackBufferWidth)
            {
                ritorno = true;
                forma.posizione.X = 0;
            }
            if (forma.posizione.Y > graphics.PreferredBackBufferHeight)
            {
                ritorno = true;
                forma.posizione.Y = 0;
            }
            return ritorno;
        }

        /// <summary>
        /// Treats both shapes as circles centred on posizione with radius origine.X, half the
        /// texture width, tested as spheres with Z = 0. For example, two 64-pixel-wide sprites
        /// collide when their centres are at most 64 pixels apart.
        /// </summary>
        public bool collisione(Oggetto forma1, Oggetto forma2)
        {
            BoundingSphere sfera1 = new BoundingSphere(new Vector3(forma1.posizione.X, forma1.posizione.Y, 0), forma1.origine.X);
            BoundingSphere sfera2 = new BoundingSphere(new Vector3(forma2.posizione.X, forma2.posizione.Y, 0), forma2.origine.X);
            return sfera1.Intersects(sfera2);
        }

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            tastiera = Keyboard.GetState();

            // Thrust is added only while speed is below 8, so the top speed stays just above 8
            // before the drag below pulls it back.
            if (tastiera.IsKeyDown(Keys.Up))
            {
                if (nave.velocità < 8f)
                {
                    nave.velocità += 0.2f;
                }
            }

            if (tastiera.IsKeyDown(Keys.Down))
            {
                if (nave.velocità > 0f)
                {
                    nave.velocità -= 0.2f;
                }
            }
            // The turning rate scales with speed: at speed 8 the ship turns 4 degrees per frame,
            // and a stopped ship cannot turn.
            if (tastiera.IsKeyDown(Keys.Left))
            {
                nave.direzione -= MathHelper.ToRadians(nave.velocità / 2);
            }
            if (tastiera.IsKeyDown(Keys.Right))
            {
                nave.direzione += MathHelper.ToRadians(nave.velocità / 2);
            }

            inSchermo(nave);
            nave.posizione.X += (float)(Math.Cos(nave.direzione) * nave.velocità);
            nave.posizione.Y += (float)(Math.Sin(nave.direzione) * nave.velocità);
            // Drag: without thrust, the speed drops by 3% every frame.
            nave.velocità *= 0.97f;

            // Fires only on the frame Space goes down and only if no missile is in flight, so at
            // most one missile exists at a time.
            if (tastiera.IsKeyDown(Keys.Space) && tastieraPrecedente.IsKeyUp(Keys.Space))
            {
                if (sparo.vivo == false)
                {
                    sparo.direzione = nave.direzione;
                    // Vector2 is a struct, so the missile gets its own copy of the ship's position
                    // and then moves independently.
                    sparo.posizione = nave.posizione;
                    sparo.velocità = 12.5f;
                    sparo.vivo = true;
                }
            }

            if (sparo.vivo == true)
            {
                // The missile slowly accelerates from 12.5 toward 16. Unlike the ship and the
                // targets, it is retired rather than wrapped as soon as inSchermo reports an edge
                // crossing.
                if (sparo.velocità < 16f) sparo.velocità += 0.01f;
                sparo.posizione.X += (float)(Math.Cos(sparo.direzione) * sparo.velocità);
                sparo.posizione.Y += (float)(Math.Sin(sparo.direzione) * sparo.velocità);
                sparo.vivo = !inSchermo(sparo);

                // Every live target is tested even after a hit, so one missile can strike several
                // overlapping targets in the same frame.
                for (int i = 0; i < bersagli.Length; i++)
                    if (bersagli[i].vivo == true)
                    {
                        if (collisione(bersagli[i], sparo) == true)
                        {
                            sparo.vivo = false;
                            // A first hit drops lives from 2 to 1 and tints the target orange, and
                            // a hit on a target with any other lives count removes it.
                            if (bersagli[i].vite == 2)
                            {
                                bersagli[i].vite--;
                                bersagli[i].colore = Color.Orange;
                            }
                            else
                            {
                                bersagli[i].vivo = false;
                            }
                        }
                    }
            }

            // Stays true only if the loop below finds no live target, and then the game ends.
            bool tutte_morte = true;

            for (int i = 0; i < bersagli.Length; i++)
                if (bersagli[i].vivo == true)
                {
                    bersagli[i].posizione.X += (float)(Math.Cos(bersagli[i].direzione) * bersagli[i].velocità);
                    bersagli[i].posizione.Y += (float)(Math.Sin(bersagli[i].direzione) * bersagli[i].velocità);
                    inSchermo(bersagli[i]);
                    tutte_morte = false;
                }

            if (tutte_morte) this.Exit();

            tastieraPrecedente = tastiera;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.BlueViolet);

            // With the default deferred sorting, sprites are drawn in call order, so the
            // background is painted first and the ship last, on top of everything else.
            spriteBatch.Begin();

            disegnatore(sfondo);
            for (int i = 0; i < bersagli.Length; i++)
            {
                if (bersagli[i].vivo == true)
                {
                    disegnatore(bersagli[i]);
                }
            }
            if (sparo.vivo == true) disegnatore(sparo);
            disegnatore(nave);

            spriteBatch.End();


            base.Draw(gameTime);
        }
    }
}
