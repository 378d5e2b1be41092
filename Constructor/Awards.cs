/*
 * Tracks three completion awards, one each for Easy, Medium and Hard, and grants them when a
 * challenge run reaches its last board. The shared copy is read and replaced under a lock on the
 * type. Awards is a struct, but its array and the Award objects in it are references, so every
 * copy taken from Instance points at the same records. Apply records the furthest stage reached
 * and returns only the awards newly earned by this call. LoadImages and GetAwardIndex read the
 * shared copy to find textures and positions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    [Serializable]
    public struct Awards
    {

        public static readonly int MaxAwards = 3;

        /// <summary>
        /// The constructor fills indices 0 to 2 without checking max, so the array must hold at
        /// least three entries.
        /// </summary>
        private static Awards instance = new Awards(MaxAwards);

        public static Awards Instance {
            get {
                Awards awards;
                // The lock only guards reading and writing this field; changes made through the
                // returned copy reach the same shared Award objects without it.
                lock (typeof(Awards)) {
                    awards = instance;
                }
                return awards;
            }
            set {
                lock (typeof(Awards)) {
                    instance = value;
                }
            }
        }

        public Award[] awards;

        /// <summary>
        /// A max below 3 throws IndexOutOfRangeException on the fixed assignments below.
        /// </summary>
        public Awards(int max) {
            awards = new Award[max];
            awards[0] = new Award("Above the Crowd", "Completed On Easy", "award1");
            awards[1] = new Award("One to Remember", "Completed on Medium", "award2");
            awards[2] = new Award("Total Recall", "Completed on Hard", "award3");
        }

        /// <summary>
        /// Stage keeps the highest value seen. The award is granted once, when stage equals
        /// ChallengeBoardFactory.MaxBoards exactly: stage 7 then 10 records Stage 7, then 10 and
        /// grants it, and a later 10 adds nothing.
        /// </summary>
        private void TryAward( int award, List<Award> awarded, int stage ) {
            awards[award].Stage = Math.Max(stage, awards[award].Stage);
            if (!awards[award].Awarded && stage == ChallengeBoardFactory.MaxBoards) {
                awards[award].Awarded = true;
                awarded.Add(awards[award]);
            }
        }

        public Award[] Apply(Options.Difficulty level, int stage) {
            List<Award> awarded = new List<Award>();
            // In trial mode nothing is recorded, not even the stage reached, and an empty array is
            // returned.
            if (!Guide.IsTrialMode) {
                switch (level) {
                    case Options.Difficulty.Easy:
                        TryAward(0, awarded, stage);
                        break;

                    case Options.Difficulty.Medium:
                        TryAward(0, awarded, stage);
                        TryAward(1, awarded, stage);
                        break;

                    // Hard also tries the easier awards, so finishing Hard for the first time can
                    // return all three at once.
                    case Options.Difficulty.Hard:
                        TryAward(0, awarded, stage);
                        TryAward(1, awarded, stage);
                        TryAward(2, awarded, stage);
                        break;
                }
            }
            return awarded.ToArray();
        }

        /// <summary>
        /// Texture names come from each award's Resource under the Textures folder, so the image
        /// index matches the award index.
        /// </summary>
        internal static Texture2D[] LoadImages(ContentManager content) {
            Texture2D[] images = new Texture2D[MaxAwards];
            for (int i = 0; i < MaxAwards; i++) {
                images[i] = content.Load<Texture2D>(String.Format("Textures\\{0}", Awards.Instance[i].Resource));
            }
            return images;
        }

        /// <summary>
        /// The match is made through Award.Equals, which compares names only; with no match the
        /// loop runs out and returns the array length, 3.
        /// </summary>
        internal static int GetAwardIndex(Award award) {
            int index = 0;
            foreach (Award au in Instance.awards) {
                if (au.Equals(award)) {
                    break;
                }
                index++;
            }
            return index;
        }

        public Award this[int index] {
            get {
                return awards[index];
            }
        }

    }

    /// <summary>
    /// A mutable award record whose equality and hash depend on Name alone. The parameterless
    /// constructor lets XmlSerializer create instances when awards are loaded back from storage.
    /// </summary>
    public sealed class Award
    {
        private string name;
        private string description;
        private bool awarded;
        private string resource;
        private int stage;

        public Award() {
        }

        public Award(string name, string description, string resource ) {
            this.name = name;
            this.description = description;
            this.resource = resource;
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        public int Stage {
            get {
                return stage;
            }
            set {
                stage = value;
            }
        }

        public string Description {
            get {
                return description;
            }
            set {
                description = value;
            }
        }

        public string Resource {
            get {
                return resource;
            }
            set {
                resource = value;
            }
        }

        public bool Awarded {
            get {
                return awarded;
            }
            set {
                awarded = value;
            }
        }

        public override bool Equals(object obj) {
            bool eq = false;
            // Any object that is not an Award, including null, compares unequal; Stage and Awarded
            // are ignored, so a loaded copy equals the built-in award with the same name.
            if (obj is Award) {
                Award award = obj as Award;
                eq = name.Equals(award.name);                
            }            

            return eq;
        }

        public override int GetHashCode() {
            return name.GetHashCode();
        }
    }
}
