/*
 * Saves boards and awards as XML files on a storage device the player picks. Initialize opens the
 * device selector asynchronously, and the callback stores the chosen device and raises
 * InitializedEvent. Each save or load opens the "Constructor360" container again and uses
 * XmlSerializer, with file names prefixed by the user. A board is saved as a flat array with its
 * root first, and on load the array is rebuilt into a tree through CollisionDetector. Board and
 * slot operations swallow errors: loads give null or empty defaults, and failed saves do nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Constructor
{
    public sealed class StorageProxy
    {
        public delegate void Intialized();

        private static readonly string AwardsFile = "awards.xml";
        private static readonly string GameSave = "gamesave";

        public static event Intialized InitializedEvent;

        /// <summary>
        /// Both fields are written by the selector callback as well as the caller, hence volatile.
        /// While showed is true, Initialize will not open the selector again.
        /// </summary>
        private static volatile StorageDevice device = null;
        private static volatile bool showed = false;
        private static object sync = new object();
        private static readonly string StorageName = "Constructor360";
        public static readonly int MaxSlots = 10;

        /// <summary>
        /// A saved-game slot. Its number is zero-based but shown one-based, so slot 0 with no save
        /// reads "1. Empty". A save time of DateTime.MinValue marks the slot as empty.
        /// </summary>
        public class Slot {
            private readonly int number;
            private string FileName { get; set; }

            public bool IsEmpty {
                get {
                    return saveTime == DateTime.MinValue;
                }
            }

            public int Number {
                get {
                    return number;
                }
            }

            public DateTime SaveTime {
                get {
                    return saveTime;
                }
            }

            private DateTime saveTime = DateTime.MinValue;

            public Slot(int number, DateTime saveTime) {
                this.number = number;
                this.saveTime = saveTime;
            }

            public override string ToString() {
                string name = String.Format("{0}. Empty", number + 1);
                if (!IsEmpty) {
                    name = String.Format("{0}. Saved on {1}", number + 1, saveTime.ToShortDateString());
                }

                return name;
            }
        }

        /// <summary>
        /// When the device has been disconnected, the stored device and the shown flag are cleared,
        /// so the next Initialize opens the selector again.
        /// </summary>
        public static bool Initialized {            
            get {
                if (device != null && !device.IsConnected) {
                    device = null;
                    showed = false;
                }
                return (device != null) && (device.IsConnected);
            }
        }
        

        public static void Initialize() {  
           
            // The selector is opened only when the Guide is not already on screen and no selector
            // has been shown yet. If opening it throws, the state is reset so a later call can try
            // again.
            if (!Guide.IsVisible && !showed) {
 
                if (device == null || !device.IsConnected) {
                    
                    try {
                        Guide.BeginShowStorageDeviceSelector(StorageDeviceSelectorCallback, null);
                        showed = true;
                    }
                    catch {
                        device = null;
                        showed = false;
                    }
                }
            }
        }

        private static void FireEvent() {
            if (InitializedEvent != null) {
                InitializedEvent();
            }
        }

        private static void StorageDeviceSelectorCallback(IAsyncResult result) {          
            // When the player closes the selector without choosing, EndShowStorageDeviceSelector
            // can return null; the event fires in that case as well, and the selector is shown
            // again.
            if (result != null && result.IsCompleted) {
                device = Guide.EndShowStorageDeviceSelector(result);
                showed = device != null;
                FireEvent();
            }
            else {
                device = null;
                showed = false;
            }
        }

        /// <summary>
        /// For user "player1" and file "awards.xml" this gives "player1-awards.xml".
        /// </summary>
        private static string GetUserFileName(string user, string file) {
            return String.Format("{0}-{1}", user, file);
        }

        /// <summary>
        /// Without a device nothing is written. File.Create replaces any existing file, and the
        /// stream and container are closed even if serializing throws; that exception still reaches
        /// the caller.
        /// </summary>
        private static void Save(object obj, string fileName) {
            if (device != null) {
                StorageContainer container = device.OpenContainer(StorageName);
                string filename = Path.Combine(container.Path, fileName);
                FileStream stream = null;
                try {
                    stream = File.Create(filename);
                    XmlSerializer xml = new XmlSerializer(obj.GetType());
                    xml.Serialize(stream, obj);
                }
                finally {
                    if (stream != null)
                        stream.Close();
                    container.Dispose();
                }
            }           
        }

        /// <summary>
        /// Returns null when there is no device, when the file does not exist, or when opening or
        /// deserializing fails.
        /// </summary>
        private static object Load( string fileName, Type type ) {
            object obj = null;
            if (device != null) {
                try {
                    using( StorageContainer container = device.OpenContainer(StorageName) ) {
                        string filename = Path.Combine(container.Path, fileName);

                        if (File.Exists(filename)) {

                            FileStream stream = File.OpenRead(filename);
                            try {
                                XmlSerializer xml = new XmlSerializer(type);
                                obj = xml.Deserialize(stream);
                            }
                            catch (Exception) {
                            }
                            finally {
                                stream.Close();
                            }
                        }

                    }
                }
                catch {
                }
            }
            return obj;
        }

        public static void SaveBoard(BuildingBlock board, string user, int slot) {
            SaveBoard(board, user, String.Format("{0}-{1}.xml", GameSave, slot));
        }

        /// <summary>
        /// All ten slots start empty, and each matching file fills in its slot. For example,
        /// "player1-gamesave-3.xml" splits into "player1", "gamesave" and "3.xml", which gives slot
        /// 3 with the file's last write time. A user name containing '-' yields more than three
        /// pieces, so that user's files are never matched.
        /// </summary>
        public static Slot[] GetSavedSlots(string user) {
            Slot[] slots = new Slot[MaxSlots];

            // lets populate the default values
            for (int i = 0; i < MaxSlots; i++) {
                slots[i] = new Slot(i, DateTime.MinValue);
            }

            if (device != null) {
                try {
                    using (StorageContainer container = device.OpenContainer(StorageName)) {
                        string[] files = Directory.GetFiles(container.Path);

                        foreach (string file in files) {
                            string filename = Path.GetFileName(file);
                            string[] chunks = filename.Split(new char[] { '-' });

                            if (chunks.Length == 3) {
                                if (chunks[0] == user && chunks[1] == GameSave) {
                                    try {
                                        // A slot number that is not an integer or falls outside 0
                                        // to 9 throws, and the inner catch skips that file.
                                        int slot = Int32.Parse(chunks[2].Substring(0, chunks[2].Length - ".xml".Length));
                                        slots[slot] = new Slot(slot, File.GetLastWriteTime(file));
                                    }
                                    catch {
                                    }
                                }

                            }

                        }

                    }
                }
                catch {
                }
            }
            return slots;

        }

        public static void SaveBoard(BuildingBlock board, string user, string file ) {
            try {
                // The root is inserted at index 0, and LoadBoard treats the first element as the
                // root.
                List<BuildingBlock> blocks = new List<BuildingBlock>(BuildingBlock.AllBlocks);
                blocks.Insert(0, board );
                Save(blocks.ToArray(), GetUserFileName(user, file));
            }
            catch {
            }
        }

        public static BuildingBlock LoadBoard( string user, string file ) {
            BuildingBlock root = null;
            try {
                BuildingBlock[] blocks = Load(GetUserFileName(user, file), typeof(BuildingBlock[])) as BuildingBlock[];
                // If the file is missing or unreadable, Load returns null, and reading its Length
                // throws into the catch below, so null is returned.
                if (blocks.Length > 0) {
                    root = blocks[0];
                    for (int i = 1; i < blocks.Length; i++) {
                        // Each saved block is attached on top of the block CollisionDetector finds
                        // under it, or else hung below the block found over it. A block matching
                        // neither is not attached to the rebuilt board.
                        BuildingBlock under = CollisionDetector.GetBlockUnder(root, blocks[i]);
                        if (under == null) {
                            BuildingBlock over = CollisionDetector.GetBlockOver(root, blocks[i]);
                            if (over != null) {
                                over.AttachUnder(blocks[i]);
                            }
                        }
                        else {
                            under.Attach(blocks[i]);
                        }
                    }
                }
            }
            catch {
            }
            return root;
        }

        public static BuildingBlock LoadBoard(string user, int slot) {
            return LoadBoard(user, String.Format("{0}-{1}.xml", GameSave, slot));
        }

        /// <summary>
        /// Only a successful load replaces the shared Awards.Instance; otherwise the current
        /// in-memory awards are returned unchanged.
        /// </summary>
        public static Awards LoadAwards(string user) {
            Awards awards = Awards.Instance;
            object obj = Load(GetUserFileName(user, AwardsFile), typeof(Awards));

            if (obj != null) {
                awards = (Awards)obj;
                Awards.Instance = awards;
            }

            return awards;
        }

        /// <summary>
        /// Unlike SaveBoard, this does not catch errors, so an exception from Save reaches the
        /// caller.
        /// </summary>
        public static void SaveAwards(Awards awards, string user) {
            Save(awards, GetUserFileName(user, AwardsFile));
        }
        
    }
}
