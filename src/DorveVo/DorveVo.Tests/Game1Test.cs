/*
 * Drives the game through its real update loop and checks ship controls, firing, hits, screen
 * wrapping and quitting. xUnit creates a fresh Game1Test, and so a fresh game, for each test, and
 * disposes it afterwards. Each Frame call puts the pressed keys into the keyboard's private list
 * and then runs one Tick. Private Game1 fields are read by reflection on every access, so the
 * tests change the same objects the game updates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace spazio
{
    // Game1 come lo crea Program, sotto Xvfb: un fotogramma a ogni Tick, tasti messi dove Keyboard.GetState li legge.
    public class Game1Test : IDisposable
    {
        readonly Game1 gioco = new Game1();
        /// <summary>
        /// The private static key list is taken by reflection once; Frame clears and refills it
        /// before every Tick.
        /// </summary>
        readonly List<Keys> tasti = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        bool uscito = false;

        public Game1Test()
        {
            gioco.Exiting += (s, e) => uscito = true;
            // Without a fixed time step, each Tick runs an update straight away instead of waiting
            // for the target interval.
            gioco.IsFixedTimeStep = false;
            // One frame runs here so that content is loaded and the fields are set before any test
            // reads them.
            gioco.RunOneFrame();
        }

        public void Dispose()
        {
            gioco.Dispose();
        }

        T Campo<T>(string nome)
        {
            // The field is looked up by name on every call, so a renamed field fails here with a
            // null reference.
            return (T)typeof(Game1).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gioco);
        }

        Oggetto nave { get { return Campo<Oggetto>("nave"); } }
        Oggetto sparo { get { return Campo<Oggetto>("sparo"); } }
        Oggetto[] bersagli { get { return Campo<Oggetto[]>("bersagli"); } }

        void Frame(params Keys[] premuti)
        {
            tasti.Clear();
            tasti.AddRange(premuti);
            gioco.Tick();
        }

        void Fermi()
        {
            // Still targets placed far to the right stay away from the ship at (100,100) and from
            // a new shot, so they neither wrap nor collide.
            foreach (Oggetto bersaglio in bersagli)
            {
                bersaglio.velocità = 0;
                bersaglio.posizione = new Vector2(1300, 100);
            }
        }

        static void Vicino(Vector2 atteso, Vector2 reale)
        {
            // The third argument is the number of decimal places compared.
            Assert.Equal(atteso.X, reale.X, 3);
            Assert.Equal(atteso.Y, reale.Y, 3);
        }

        static Vector2 Passo(float direzione, float velocità)
        {
            return new Vector2((float)Math.Cos(direzione), (float)Math.Sin(direzione)) * velocità;
        }

        [Fact]
        public void Avvio()
        {
            Assert.Equal(1440, gioco.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(900, gioco.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.True(gioco.GraphicsDevice.PresentationParameters.IsFullScreen);
            Assert.NotNull(Campo<Oggetto>("sfondo").texture);
            Assert.NotNull(sparo.texture);
            Assert.Equal(new Vector2(100, 100), nave.posizione);
            foreach (Oggetto bersaglio in bersagli)
            {
                Assert.NotNull(bersaglio.texture);
                Assert.True(bersaglio.vivo);
                Assert.InRange(bersaglio.velocità, 7, 11);
                Assert.InRange(bersaglio.posizione.X, 0, 1440);
                Assert.InRange(bersaglio.posizione.Y, 0, 900);
            }
        }

        [Fact]
        public void Guida()
        {
            Frame(Keys.Up);
            // From rest, one frame of Up expects 0.2 of thrust and then a 0.97 damping factor, but
            // a move of the full 0.2.
            Assert.Equal(0.2f * 0.97f, nave.velocità, 4);
            Vicino(new Vector2(100.2f, 100), nave.posizione);

            nave.velocità = 8;
            Frame(Keys.Up);
            // A speed of 8 stays at 8 before damping, which implies a cap.
            Assert.Equal(8 * 0.97f, nave.velocità, 4);

            nave.velocità = 1;
            Vector2 prima = nave.posizione;
            Frame(Keys.Down, Keys.Right);
            Assert.Equal(0.8f * 0.97f, nave.velocità, 4);
            // The turn matches half the pre-damping speed in degrees: 0.8 gives 0.4, and 2 below
            // gives 1.0, so 0.4 becomes -0.6.
            Assert.Equal(MathHelper.ToRadians(0.4f), nave.direzione, 4);
            Vicino(prima + Passo(nave.direzione, 0.8f), nave.posizione);

            nave.velocità = 2;
            Frame(Keys.Left);
            Assert.Equal(MathHelper.ToRadians(-0.6f), nave.direzione, 4);

            nave.velocità = 0;
            nave.posizione = new Vector2(-5, 950);
            Frame();
            // Leaving past one edge moves the ship to the opposite one: x below 0 becomes 1440 and
            // y above 900 becomes 0.
            Assert.Equal(new Vector2(1440, 0), nave.posizione);
            nave.posizione = new Vector2(1500, -5);
            Frame();
            Assert.Equal(new Vector2(0, 900), nave.posizione);
        }

        [Fact]
        public void Fuoco()
        {
            Fermi();
            nave.direzione = 1;
            Frame(Keys.Space);
            Assert.True(sparo.vivo);
            Assert.Equal(1, sparo.direzione);
            Assert.Equal(12.51f, sparo.velocità, 4);
            Vicino(nave.posizione + Passo(1, 12.51f), sparo.posizione);

            sparo.posizione = new Vector2(1439, 899);
            Frame(Keys.Space);
            // The shot dies when it leaves the screen, and holding Space on the next frame does
            // not fire again.
            Assert.False(sparo.vivo);
            Frame(Keys.Space);
            Assert.False(sparo.vivo);

            nave.direzione = 2;
            Frame();
            Frame(Keys.Space);
            Assert.Equal(2, sparo.direzione);
            nave.direzione = 3;
            Frame();
            Frame(Keys.Space);
            // A live shot keeps the direction it had, even after Space is released and pressed
            // again.
            Assert.Equal(2, sparo.direzione);
            sparo.velocità = 16;
            Frame();
            Assert.Equal(16, sparo.velocità);
        }

        [Fact]
        public void Colpo()
        {
            Fermi();
            bersagli[1].posizione = new Vector2(700, 450);
            bersagli[1].direzione = 2;
            bersagli[1].velocità = 9;
            bersagli[2].posizione = new Vector2(1435, 450);
            bersagli[2].direzione = 0;
            bersagli[2].velocità = 7;
            Frame();
            Vicino(new Vector2(700, 450) + Passo(2, 9), bersagli[1].posizione);
            // 1435 plus 7 passes 1440, so x wraps to 0.
            Assert.Equal(new Vector2(0, 450), bersagli[2].posizione);

            Oggetto bersaglio = bersagli[0];
            bersaglio.posizione = new Vector2(150, 100);
            // The target sits 50 pixels from the ship, so the new shot hits it at once.
            Frame(Keys.Space);
            Assert.False(sparo.vivo);
            Assert.True(bersaglio.vivo);
            Assert.Equal(1, bersaglio.vite);
            // The first hit leaves the target alive with one life and turns it orange; the second
            // hit kills it.
            Assert.Equal(Color.Orange, bersaglio.colore);
            Frame();
            Frame(Keys.Space);
            Assert.False(sparo.vivo);
            Assert.False(bersaglio.vivo);
            // Target 3 is still parked at (1300,100), far from the ship.
            Assert.False(gioco.collisione(nave, bersagli[3]));
        }

        [Fact]
        public void Fine()
        {
            for (int i = 1; i < bersagli.Length; i++)
            {
                bersagli[i].vivo = false;
            }
            Frame();
            // The game keeps running while any target is alive.
            Assert.False(uscito);
            bersagli[0].vivo = false;
            Frame();
            Assert.True(uscito);
        }

        [Fact]
        public void Uscita()
        {
            Frame(Keys.Escape);
            Assert.True(uscito);
        }
    }
}
