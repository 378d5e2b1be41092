/*
 * Runs the interactive building screen: a 3D board of stacked blocks, a selector cursor in Select
 * mode and a movable next block in Edit mode, an orbiting camera, an info panel, two menu dialogs
 * and a playlist that advances when a track stops. Each Update either feeds the visible dialog or
 * applies the highlight, eases the camera height toward the active cursor and reads gamepad input.
 * Input handlers move the cursor through MoveCurrent, which uses CollisionDetector and the
 * AdjustPosition helpers to climb over blocks and settle onto support. Draw renders the
 * background, then the board recursively through its links, batching stud caps per key into
 * capTransforms, then the cursor, floor, info panel and any dialog. The handlers share and change
 * mode, freeFall, orientation and the block and colour indices, and LoadContent must run before
 * input or drawing because it creates the dialogs, selector, caps and board those paths use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Constructor
{
    /// <summary>
    /// Subclasses supply MaxBlocks, ResetBoard and EnableMenuOptions; the rest of the class reads
    /// board right after LoadContent calls ResetBoard, so an implementation is expected to leave
    /// board set. As a media listener it receives OnTrackStopped.
    /// </summary>
    public abstract class PlayState : BaseState, SoundProxy.IMediaListener
    {
        /// <summary>
        /// Select moves the selector cursor over existing blocks; Edit moves nextBlock, the piece
        /// that AttachBlock copies onto the structure. The mode field starts as Select, the enum's
        /// first value.
        /// </summary>
        protected enum Mode
        {
            Select,
            Edit
        }

        protected GameOptions gameOptions = new GameOptions();
        protected OptionsDialog gameOptionsDlg;
        protected BasicDialog controlsDlg;

        /// <summary>
        /// Degrees added per input poll, so camera turn speed follows the update rate rather than
        /// elapsed time.
        /// </summary>
        private float cameraAngleIncrement = 2;
        /// <summary>
        /// Five vertical grid units; UpdateCameraPosition ignores smaller height changes of the
        /// cursor unless it reaches ground level.
        /// </summary>
        private static readonly float CameraTolerance = 5 * Constants.SpaceUnit.Y;
        /// <summary>
        /// Starting at DateTime.MinValue makes the first MoveCurrent pass the repeat-rate check at
        /// once.
        /// </summary>
        private DateTime lastMoved = DateTime.MinValue;

        /// <summary>
        /// Both previous states are read again in LoadContent, so buttons held while entering the
        /// screen are not seen as fresh presses by the edge checks.
        /// </summary>
        protected KeyboardState previousKeyboardState = Keyboard.GetState();
        protected GamePadState previousGamePadState = GamePad.GetState(controllingPlayer);

        /// <summary>
        /// Index into BlockTypes; ChangeBlock increments before it creates a block, so starting at
        /// 1 makes the first block index 2, Type.C.
        /// </summary>
        private int blockIndex = 1;

        /// <summary>
        /// Bounds for camera.Distance, both negative; ZoomIn and ZoomOut clamp into [-1400, -200],
        /// and LoadContent starts at -700.
        /// </summary>
        private static readonly float CameraMinZoom = -1400;
        private static readonly float CameraMaxZoom = -200;

        /// <summary>
        /// One instanced cap model per colour key, filled in LoadContent; DrawBoard looks up every
        /// key found in capTransforms here, so a key without an entry would throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<BuildingBlock.Colour, DefaultGameObject> caps = 
            new Dictionary<BuildingBlock.Colour, DefaultGameObject>();

        /// <summary>
        /// Per-frame world matrices for caps of untextured blocks, grouped by key;
        /// DrawBuildingBlock appends, DrawBoard draws and then clears.
        /// </summary>
        private readonly Dictionary<BuildingBlock.Colour, List<Matrix>> capTransforms =
            new Dictionary<BuildingBlock.Colour, List<Matrix>>();


        private int index;
        private Camera staticCamera;
        protected SpriteBatch spriteBatch;

        private DefaultGameObject space;

        /// <summary>
        /// The piece moved in Edit mode; null until the first ChangeBlock, which ResetSelector
        /// triggers, and kept between mode switches.
        /// </summary>
        private BuildingBlock nextBlock;
        protected BuildingBlock board;
        /// <summary>
        /// A single non-instanced cap shared by all textured blocks; DrawBuildingBlock changes its
        /// position, colour and texture before each draw.
        /// </summary>
        private DefaultGameObject cap;
        private DefaultGameObject floor;

        private Selector selector;
        private Texture2D selected;
        private Texture2D background;
        private Rectangle backgroundSize;
        private Vector2 backgroundOffset;
        /// <summary>
        /// Vertical distance still to pan; zero means no pan is running and a new target may be
        /// chosen.
        /// </summary>
        private float cameraYDistance = 0;
        /// <summary>
        /// When true, moves end by dropping the cursor until it rests on support; moving Up clears
        /// it, and horizontal climbs and SetSelectMode set it again.
        /// </summary>
        private bool freeFall = true;

        /// <summary>
        /// A PulsatingHighlight built with no block, used whenever nothing is to be highlighted.
        /// </summary>
        private IHighlight highlight = new PulsatingHighlight();

        protected SpriteFont font;
        protected Song song;
        protected bool complete = false;
        protected static readonly string QuickSaveFile = "QuickSave.xml";

        private Texture2D infoPanel;
        private Texture2D blank;
        private Rectangle infoBack;
        protected Vector2 infoPanelPosition;
        private static readonly int Margin = 20;

        /// <summary>
        /// Left-stick dead zone: only deflection beyond ±0.5 on an axis counts as a move.
        /// </summary>
        private static readonly float Tolerance = 0.5f;

        /// <summary>
        /// Asset names under Audio; GetRandomTrack walks this array in order from index 0 after the
        /// static constructor has shuffled it.
        /// </summary>
        private static readonly string[] Tracks = new string[] { "track01", "track02", "track03" };
        /// <summary>
        /// Five block shapes that ChangeBlock cycles through modulo the array length.
        /// </summary>
        private static readonly BuildingBlock.Type[] BlockTypes = new BuildingBlock.Type[]
        { 
                BuildingBlock.Type.A,
                BuildingBlock.Type.B,
                BuildingBlock.Type.C,
                BuildingBlock.Type.D,
                BuildingBlock.Type.F
        };

        /// <summary>
        /// Seven colours that ChangeColor cycles through; colorIndex also picks the colour of each
        /// new block in ChangeBlock.
        /// </summary>
        private static readonly Color[] BlockColors = new Color[]
        {
                Color.White,
                Color.Blue,
                Color.DarkGreen,
                Color.Yellow,
                Color.DarkOrange,
                Color.Red,
                Color.Gray
        };

        /// <summary>
        /// Runs once when the type is first used, so the shuffled track order holds for the whole
        /// process and is shared by every instance.
        /// </summary>
        static PlayState()
        {
            Util.Shuffle(Tracks);
        }

        public PlayState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next)
        {
            staticCamera = new Camera(graphics, "Overview Camera", -90.0f);
            staticCamera.Elevation = 0;
            // The handler is attached to the device manager for the life of this object.
            graphics.DeviceReset += new EventHandler(device_Reset);
        }

        private void device_Reset(object sender, EventArgs e)
        {
            // After a device reset the render states are back at their defaults, so the depth test
            // the 3D scene needs is switched on again.
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Gets the next game state.
        /// </summary>
        public override IGameState Next
        {
            // This getter always returns the previous state.
            get
            {
                return previous;
            }
        }

        public override bool IsComplete
        {
            get
            {
                // Set only by the "Exit to Main" option and cleared in LoadContent; OnTrackStopped
                // also reads it to stop chaining music.
                return complete;
            }
        }

        protected Mode mode;
        protected GameType gameType;

        /// <summary>
        /// Returns songs in the shuffled order and wraps around, loading each one at most once per
        /// content lifetime. Example with three tracks: songIndex 2 loads or reuses Tracks[2], then
        /// (2 + 1) % 3 resets songIndex to 0.
        /// </summary>
        protected Song GetRandomTrack()
        {
            Song song;

            // Songs are cached by index so a wrap-around reuses the loaded object; UnloadContent
            // disposes and clears this cache.
            if (songs.ContainsKey(songIndex))
            {
                song = songs[songIndex];
            }
            else
            {
                song = content.Load<Song>(string.Format("Audio\\{0}", Tracks[songIndex]));
                songs[songIndex] = song;
            }

            songIndex = (songIndex + 1) % PlayState.Tracks.Length;

            return song;
        }


        private int colorIndex = 0;
        private volatile int songIndex;
        private Dictionary<int, Song> songs = new Dictionary<int, Song>();

        /// <summary>
        /// Swaps nextBlock for the next shape, keeping its position, the current colour and
        /// orientation. Works only in Edit mode. Example: blockIndex 4 becomes (4 + 1) % 5 = 0,
        /// Type.A.
        /// </summary>
        private void ChangeBlock()
        {
            if (mode == Mode.Edit)
            {
                SoundProxy.PlaySound("next");
                blockIndex = (blockIndex + 1) % BlockTypes.Length;
                // With no previous block the new one starts one vertical unit up at the origin.
                Vector3 position = new Vector3(0, Constants.SpaceUnit.Y, 0);
                if (nextBlock != null)
                {
                    position = nextBlock.position;
                }
                nextBlock = BlockFactory.CreateBlock(content, BlockTypes[blockIndex], BlockColors[colorIndex]);
                // Giving the block the transparent texture makes DrawBuildingBlock draw its caps
                // directly with the shared cap object.
                nextBlock.texture = selected;
                nextBlock.Orient = orientation;
                nextBlock.position = position;
                // A new shape may overlap the structure where the old one fitted, so it is lifted
                // clear first; otherwise, while free fall is on, it drops to the nearest support.
                if (CollisionDetector.HasColided(board, nextBlock))
                {
                    AdjustPositionUpward();
                }
                else if (freeFall)
                {
                    AdjustPositionDownward();
                }
            }
        }

        /// <summary>
        /// Cycles the colour of nextBlock only in Edit mode; nextBlock must already exist. Example:
        /// colorIndex 6, Gray, wraps to 0, White.
        /// </summary>
        private void ChangeColor()
        {
            if (mode == Mode.Edit)
            {
                SoundProxy.PlaySound("color");
                colorIndex = (colorIndex + 1) % BlockColors.Length;
                nextBlock.color = BlockColors[colorIndex];
            }
        }

        /// <summary>
        /// Order matters: the board is reset before the camera target is set, and EnableMenuOptions
        /// runs last because it needs gameOptionsDlg created just above.
        /// </summary>
        public override void LoadContent()
        {
            SoundProxy.RepeatTrack(false);
            camera.Reset(graphics);
            camera.Distance = -700f;
            camera.Elevation = 40;
            previousKeyboardState = Keyboard.GetState();
            previousGamePadState = GamePad.GetState(controllingPlayer);
            orientation = BuildingBlock.Orientation.D;
            complete = false;
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            font = content.Load<SpriteFont>("Fonts\\Tiny");
            song = GetRandomTrack();
            SoundProxy.PlayTrack(song); 
            // Clearing earlier listeners before adding this one leaves this state as the only
            // receiver of OnTrackStopped.
            SoundProxy.RemoveTrackListeners();
            SoundProxy.AddTrackListener(this);
            blank = content.Load<Texture2D>("Textures\\blank");
            infoPanel = content.Load<Texture2D>("Textures\\infodlg");
            // Anchors the panel's bottom-right corner to the title-safe area's bottom-right
            // corner.
            infoPanelPosition = new Vector2(graphics.GraphicsDevice.Viewport.TitleSafeArea.Right - infoPanel.Width, graphics.GraphicsDevice.Viewport.TitleSafeArea.Bottom - infoPanel.Height);
            // The backdrop starts 20 pixels below the panel top and is 42 pixels shorter, so it
            // covers only the panel's middle band.
            infoBack = new Rectangle((int)infoPanelPosition.X, (int)infoPanelPosition.Y + 20, infoPanel.Width, infoPanel.Height - 42);

            cap = new DefaultGameObject(content.Load<Model>("Meshes\\cap"));
            caps[BuildingBlock.Colour.G] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-green"));
            caps[BuildingBlock.Colour.W] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-white"));
            caps[BuildingBlock.Colour.Y] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-yellow"));
            caps[BuildingBlock.Colour.DG] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-dg"));
            caps[BuildingBlock.Colour.O] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-orange"));
            caps[BuildingBlock.Colour.Gr] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-gray"));
            caps[BuildingBlock.Colour.R] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-red"));
            caps[BuildingBlock.Colour.B] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-blue"));
            caps[BuildingBlock.Colour.LG] = new DefaultGameObject(content.Load<InstancedModel>("Meshes\\cap-lightgray"));

            selector = new Selector(content.Load<Model>("Meshes\\selector"));
            selected = content.Load<Texture2D>("Textures\\transparent");
            selector.texture = selected;

            // The cap mesh is turned a quarter turn about X, the same rotation the floor gets
            // below.
            cap.orientation.X = -MathHelper.PiOver2;

            // The board size comes from the main options; the same call serves Ctrl+N in
            // ProcessPCInputs.
            ResetBoard((MainOptions.BoardSize)MainOptions.Instance["Board Size"].Value);

            floor = new DefaultGameObject(content.Load<Model>("Meshes\\floor"));
            floor.texture = content.Load<Texture2D>("Textures\\tile");
            floor.orientation.X = -MathHelper.PiOver2;
            // Puts the floor just below height 0 so it does not coincide with the lowest block
            // faces.
            floor.position.Y =-6;
            floor.color = Color.White;

            camera.LookAt = new Vector3(0, Constants.SpaceUnit.Y, 0);

            gameOptionsDlg = new OptionsDialog(gameOptions, graphics, "gamemenudlg");
            gameOptionsDlg.ClosedEvent += new Dialog.Closed(gameOptionsDlg_ClosedEvent);
            gameOptionsDlg.Load(content);

            controlsDlg = new BasicDialog(graphics, "controlsdlg");
            controlsDlg.Load(content);
            controlsDlg.ClosedEvent += new Dialog.Closed(controlsDlg_ClosedEvent);

            background = content.Load<Texture2D>("Textures\\background");
            Rectangle screen = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
            // Centres the background with integer division. Example: a 1280-wide screen and a
            // 1024-wide image give an X offset of 128; a larger image gives a negative offset and
            // is cropped evenly.
            backgroundOffset = new Vector2((screen.Width - background.Width) / 2, (screen.Height - background.Height) / 2);
            backgroundSize = screen;
            EnableMenuOptions();
        }

        /// <summary>
        /// Closing the controls dialog, whatever the action, goes back to the options dialog.
        /// </summary>
        private void controlsDlg_ClosedEvent(Dialog.UserAction action)
        {
            controlsDlg.Hide();
            gameOptionsDlg.Show();
        }

        /// <summary>
        /// Only OK acts; any other action leaves the dialog as it is. Subclasses may override to
        /// handle menu entries added in EnableMenuOptions.
        /// </summary>
        protected virtual void gameOptionsDlg_ClosedEvent(Dialog.UserAction action)
        {
            if (action == Dialog.UserAction.OK)
            {
                // Dispatch is by option name, so these strings must match the names in
                // gameOptions; an unknown name does nothing and the dialog stays open.
                switch (gameOptions[gameOptionsDlg.Selected].Name)
                {
                    case "Resume":
                        gameOptionsDlg.Hide();
                        break;
                    case "Controls":
                        gameOptionsDlg.Hide();
                        controlsDlg.Show();
                        break;
                    case "Exit to Main":
                        // Makes IsComplete true so the state machine can leave; Next then yields
                        // the previous state.
                        complete = true;
                        gameOptionsDlg.Hide();
                        break;
                }
            }
        }

        /// <summary>
        /// C# remainder keeps the sign, so the angle stays within (-360, 360). Example: 359 + 2 =
        /// 361 gives 1, while 0 - 2 gives -2, not 358.
        /// </summary>
        private void ChangeCameraYAngle(float degrees)
        {
            camera.Angle = (camera.Angle + degrees) % 360;
        }

        /// <summary>
        /// Elevation is not limited here.
        /// </summary>
        private void ChangeCameraXAngle(float degrees)
        {
            camera.Elevation += degrees;
        }

        protected abstract void EnableMenuOptions();

        /// <summary>
        /// The opaque board is drawn first with depth writes on, as set in Draw; blending is then
        /// enabled and depth writes turned off so the translucent cursor blends over the board
        /// without blocking what follows.
        /// </summary>
        private void DrawConstructor()
        {
            DrawBoard();

            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            if (mode == Mode.Select)
            {
                DrawSelector();
            }
            else
            {
                DrawBuildingBlock(nextBlock);
            }

            // The floor is drawn with the blending and depth state set above still active.
            GraphicsProxy.DrawGameObject(floor, camera.ViewMatrix, camera.ProjectionMatrix);

            DrawInfoPanel();
        }

        /// <summary>
        /// Draws at animatedPosition, not at the position MoveCurrent sets, so the drawn selector
        /// can differ from its logical cell.
        /// </summary>
        private void DrawSelector()
        {

            GraphicsProxy.DrawGameObject(selector, selector.animatedPosition, camera.ViewMatrix, camera.ProjectionMatrix);
        }

        /// <summary>
        /// Draws the whole structure through DrawBuildingBlock, then issues one instanced draw per
        /// key for the caps queued during that walk.
        /// </summary>
        private void DrawBoard()
        {
            DrawBuildingBlock(board);

            foreach (BuildingBlock.Colour colour in capTransforms.Keys)
            {
                caps[colour].instancedModel.DrawInstances(capTransforms[colour].ToArray(), camera.ViewMatrix, camera.ProjectionMatrix);
            }

            // Clearing here keeps matrices from one frame from being drawn again in the next.
            capTransforms.Clear();
        }

        /// <summary>
        /// Draws a block, then the stud caps on each grid cell that has nothing stacked on it, then
        /// recurses into blocks linked horizontally. Untextured blocks queue their caps into
        /// capTransforms for instanced drawing; textured ones draw each cap at once with the shared
        /// cap object.
        /// </summary>
        private void DrawBuildingBlock(GameObject gameObject)
        {
            // The argument must be a BuildingBlock: block is dereferenced below without a null
            // check.
            BuildingBlock block = gameObject as BuildingBlock;

            GraphicsProxy.DrawGameObject(gameObject, camera.ViewMatrix, camera.ProjectionMatrix);

            Vector3 position = gameObject.position;
            // Caps sit one vertical unit above the block's origin; only X and Z are recomputed per
            // cell below.
            position.Y += Constants.SpaceUnit.Y;

            List<Matrix> matrices = new List<Matrix>();
            
            for (int i = 0; i < block.grid.Length; i++)
            {
                for (int j = 0; j < block.grid[i].Length; j++)
                {
                    // A cap is drawn on a cell that is Empty or has nothing linked above it, so
                    // covered studs are skipped.
                    if (block.grid[i][j].type == BuildingBlock.Link.Type.Empty ||
                        block.grid[i][j].uplink == null)
                    {
                        if (block.Orient == BuildingBlock.Orientation.D)
                        {
                            if (block.Nz > 1)
                            {
                                // Cells are spread symmetrically about the block centre. Example:
                                // Nx = 2 and cell i = 1 give X = bx + Margin - SpaceUnit.X +
                                // SpaceUnit.X = bx + Margin; Nz = 4 and j = 0 give Z = bz -
                                // 2·SpaceUnit.Z + Margin.
                                position.X = block.position.X + Constants.Margin - block.Nx * Constants.SpaceUnit.X / 2 + i * Constants.SpaceUnit.X;
                                position.Z = block.position.Z - Constants.SpaceUnit.Z * block.Nz / 2 + Constants.SpaceUnit.Z * j + Constants.Margin;
                            }
                            else
                            {
                                if (block.Nx > 1)
                                {
                                    // With a single Z row, X starts from the block origin minus
                                    // Margin instead of being centred.
                                    position.X = block.position.X - Constants.Margin + i * Constants.SpaceUnit.X;
                                }
                                else
                                {
                                    position.X = block.position.X + Constants.Margin;
                                }
                                position.Z = block.position.Z + Constants.Margin;
                            }
                        }
                        else
                        {
                            // In the other orientation the roles swap: i steps along Z and j along
                            // X, with X centred on the row length grid[i].Length.
                            if (block.Nz > 1)
                            {
                                position.Z = block.position.Z - Constants.Margin + i * Constants.SpaceUnit.Z;
                                position.X = block.position.X - Constants.SpaceUnit.X * block.grid[i].Length / 2 + Constants.SpaceUnit.X * j + Constants.Margin;
                            }
                            else
                            {
                                if (block.Nx > 1)
                                {
                                    position.Z = block.position.Z - Constants.Margin + i * Constants.SpaceUnit.Z;
                                }
                                else
                                {
                                    position.Z = block.position.Z + Constants.Margin;
                                }
                                position.X = block.position.X + Constants.Margin;
                            }
                        }
                        if (gameObject.texture == null)
                        {
                            // A throwaway object is built only to obtain a Transform at this
                            // position with scale 0.34; the matrix is queued for the instanced
                            // pass.
                            DefaultGameObject model = new DefaultGameObject();
                            model.position = position;
                            model.scale = .34f;
                            matrices.Add(model.Transform);
                        }
                        else
                        {
                            // Textured blocks, such as nextBlock, draw each cap at once in their
                            // own colour and texture.
                            cap.color = gameObject.color;
                            cap.position = position;
                            cap.texture = gameObject.texture;
                            GraphicsProxy.DrawGameObject(cap, camera.ViewMatrix, camera.ProjectionMatrix);
                        }
                    }
                    // Live links carry the blocks attached above and below this one;
                    // recursing draws the whole structure from the board downward.
                    if (block.grid[i][j].type == BuildingBlock.Link.Type.Live || block.grid[i][j].downType == BuildingBlock.Link.Type.Live)
                    {
                        BuildingBlock.Link link = block.grid[i][j];
                        if (link.uplink != null && link.type == BuildingBlock.Link.Type.Live)
                        {
                            DrawBuildingBlock(link.uplink);
                        }
                        if (link.downlink != null && link.downType == BuildingBlock.Link.Type.Live)
                        {
                            DrawBuildingBlock(link.downlink);
                        }
                    }
                }
            }

            // Even a textured block registers its C key here, with an empty list; blocks reached
            // through the recursion add their matrices before this block does.
            if (!capTransforms.ContainsKey(block.C))
            {
                capTransforms[block.C] = new List<Matrix>();
            }
            capTransforms[block.C].AddRange(matrices);
        }

        /// <summary>
        /// Draws the panel backdrop, frame and two text lines in one SpriteBatch pass; subclasses
        /// may override to show more.
        /// </summary>
        protected virtual void DrawInfoPanel()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(blank, infoBack, Dialog.Color);
            spriteBatch.Draw(infoPanel, infoPanelPosition, Color.White);
            
            Vector2 position = new Vector2(infoPanelPosition.X + 20, infoPanelPosition.Y + 50);
            // Remaining blocks before AttachBlock refuses. Example: MaxBlocks 50 and 12 placed
            // show "038"; zero or fewer show "NA".
            int blocks = MaxBlocks - board.Count;
            spriteBatch.DrawString(font, string.Format("Block Reserve: {0}", blocks > 0 ? blocks.ToString("000") : "NA"), position, Color.WhiteSmoke);
            position.Y += 22;
            spriteBatch.DrawString(font, string.Format("Camera: {0}", camera.Location), position, Color.WhiteSmoke);
            
            spriteBatch.End();
        }

        /// <summary>
        /// Stops playback before disposing cached songs, then unloads all content and the factory's
        /// resources, so LoadContent must run again before reuse.
        /// </summary>
        public override void UnloadContent()
        {
            SoundProxy.StopTrack();
            foreach (Song track in songs.Values)
            {
                track.Dispose();
            }
            songs.Clear();
            content.Unload();
            BlockFactory.Unload();
        }

        /// <summary>
        /// Switches to Edit with nextBlock placed at the selector; nextBlock must already exist.
        /// The block is lifted if it overlaps and is always dropped onto support, even when free
        /// fall is off.
        /// </summary>
        protected void SetEditMode()
        {
            if (mode != Mode.Edit)
            {
                SoundProxy.PlaySound("change");
                if (highlight != null)
                {
                    highlight.Cancel();
                }
                mode = Mode.Edit;
                nextBlock.position = selector.position;
                if (CollisionDetector.HasColided(board, nextBlock))
                {
                    AdjustPositionUpward();
                }
                AdjustPositionDownward();

                ResetHighlight();
            }
        }

        /// <summary>
        /// Switches to Select with the selector at nextBlock's position, normalised through a dummy
        /// block: lifted if it overlaps, then dropped onto support. Free fall is turned back on.
        /// </summary>
        protected void SetSelectMode()
        {
            if (mode != Mode.Select)
            {
                SoundProxy.PlaySound("change");
                mode = Mode.Select;
                freeFall = true;
                selector.position = nextBlock.position;
                BuildingBlock dummyBlock = BuildingBlock.Dummy;
                dummyBlock.position = selector.position;
                if (CollisionDetector.HasColided(board, dummyBlock))
                {
                    AdjustPositionUpward(dummyBlock);
                }
                AdjustPositionDownward(dummyBlock);
                selector.position = dummyBlock.position;
                ResetHighlight();
            }
        }

        /// <summary>
        /// Moves the active cursor one grid step, throttled by Constants.RepeatRate in DateTime
        /// ticks (100 ns each). The direction is first remapped to the camera view; blocked
        /// horizontal moves inside the board bounds climb first, and free fall then settles the
        /// result.
        /// </summary>
        private void MoveCurrent(Direction dir)
        {
            if (DateTime.Now.Ticks - lastMoved.Ticks > Constants.RepeatRate)
            {
                dir = AdjustDirection(dir);
                lastMoved = DateTime.Now;

                Vector3 position;
                BuildingBlock current;
                if (mode == Mode.Select)
                {
                    // In Select mode a dummy block at the selector's position lets the collision
                    // tests treat the selector like a block.
                    position = selector.position;
                    current = BuildingBlock.Dummy;
                    current.position = position;
                }
                else
                {
                    position = nextBlock.position;
                    current = nextBlock;
                }
                switch (dir)
                {
                    case Direction.Left:
                        // Left and Right step along Z, Forth and Back along X.
                        if (CollisionDetector.CanMove(board, current, Direction.Left))
                        {
                            position.Z -= Constants.SpaceUnit.Z;
                            SoundProxy.PlaySound("move");
                        }
                        else if (position.Z >= board.MinFront)
                        {
                            // The path is blocked but the cursor is still inside the board bounds,
                            // so it climbs until the horizontal move is allowed, then steps and
                            // falls back down.
                            freeFall = true;
                            while (!CollisionDetector.CanMove(board, current, Direction.Left))
                            {
                                AdjustPositionUpward(current);
                            }
                            // position is a struct copy; the climbed height must be read back from
                            // current before stepping.
                            position = current.position;
                            position.Z -= Constants.SpaceUnit.Z;
                            SoundProxy.PlaySound("move");
                        }
                        break;
                    case Direction.Right:
                        if (CollisionDetector.CanMove(board, current, Direction.Right))
                        {
                            position.Z += Constants.SpaceUnit.Z;
                            SoundProxy.PlaySound("move");
                        }
                        else if (position.Z < board.MaxBack)
                        {
                            freeFall = true;
                            while (!CollisionDetector.CanMove(board, current, Direction.Right))
                            {
                                AdjustPositionUpward(current);
                            }
                            position = current.position;
                            position.Z += Constants.SpaceUnit.Z;
                            SoundProxy.PlaySound("move");
                        }
                        break;
                    case Direction.Forth:
                        if (CollisionDetector.CanMove(board, current, Direction.Forth))
                        {
                            position.X -= Constants.SpaceUnit.X;
                            SoundProxy.PlaySound("move");
                        }
                        else if (position.X >= board.MinLeft)
                        {
                            freeFall = true;
                            while (!CollisionDetector.CanMove(board, current, Direction.Forth))
                            {
                                AdjustPositionUpward(current);
                            }
                            position = current.position;
                            position.X -= Constants.SpaceUnit.X;
                            SoundProxy.PlaySound("move");
                        }
                        break;
                    case Direction.Back:
                        if (CollisionDetector.CanMove(board, current, Direction.Back))
                        {
                            position.X += Constants.SpaceUnit.X;
                            SoundProxy.PlaySound("move");
                        }
                        else if (position.X < board.MaxRight)
                        {
                            freeFall = true;
                            while (!CollisionDetector.CanMove(board, current, Direction.Back))
                            {
                                AdjustPositionUpward(current);
                            }
                            position = current.position;
                            position.X += Constants.SpaceUnit.X;
                            SoundProxy.PlaySound("move");
                        }
                        break;
                    case Direction.Up:
                        // Moving up turns free fall off so the cursor stays lifted after later
                        // moves until a climb or SetSelectMode turns it on again.
                        freeFall = false;
                        if (CollisionDetector.CanMove(board, current, Direction.Up))
                        {
                            position.Y += Constants.SpaceUnit.Y;
                            SoundProxy.PlaySound("move");
                        }
                        break;
                    case Direction.Down:
                        // Moving down leaves free fall unchanged.
                        if (CollisionDetector.CanMove(board, current, Direction.Down))
                        {
                            position.Y -= Constants.SpaceUnit.Y;
                            SoundProxy.PlaySound("move");
                        }
                        break;
                }
                // current.position must be set first because the drop works on the block, not on
                // the local copy.
                if (freeFall)
                {
                    current.position = position;
                    AdjustPositionDownward(current);
                    position = current.position;
                }
                if (mode == Mode.Select)
                {
                    selector.position = position;
                }
                else // mode == Mode.Edit
                {
                    nextBlock.position = position;
                }
                // The cursor moved, so the highlighted block under it may have changed.
                ResetHighlight();
            }
        }

        /// <summary>
        /// In Select mode above Level 1, highlights the block under the selector; otherwise cancels
        /// and installs the empty highlight. An equal highlight is kept rather than replaced, so
        /// the running one carries on.
        /// </summary>
        private void ResetHighlight()
        {
            BuildingBlock block = BuildingBlock.Dummy;
            block.position = selector.position;
            if (mode == Mode.Select && block.Level > 1)
            {
                BuildingBlock below = CollisionDetector.GetBlockUnder(board, block);
                if (below != null)
                {
                    IHighlight higlight = new PulsatingHighlight(below);
                    // Equals decides whether the target changed; only a different target cancels
                    // the old highlight.
                    if (!higlight.Equals(highlight))
                    {
                        highlight.Cancel();
                        highlight = higlight;
                    }
                }
                else
                {
                    highlight.Cancel();
                    highlight = new PulsatingHighlight();
                }
            }
            else
            {
                highlight.Cancel();
                highlight = new PulsatingHighlight();
            }
        }

        /// <summary>
        /// Shared by every block ChangeBlock creates; it toggles between D and R and is reset to D
        /// in LoadContent.
        /// </summary>
        private BuildingBlock.Orientation orientation = BuildingBlock.Orientation.D;

        /// <summary>
        /// Lifts nextBlock until CollisionDetector allows rotation, toggles the orientation, then
        /// drops it again if free fall is on. Works only in Edit mode.
        /// </summary>
        private void RotateBlock()
        {
            if (mode == Mode.Edit)
            {
                SoundProxy.PlaySound("rotate");
                while (!CollisionDetector.CanRotate(board, nextBlock))
                {
                    AdjustPositionUpward();
                }
                if (orientation == BuildingBlock.Orientation.D)
                {
                    orientation = BuildingBlock.Orientation.R;
                }
                else
                {
                    orientation = BuildingBlock.Orientation.D;
                }
                nextBlock.Orient = orientation;
                if (freeFall)
                {
                    AdjustPositionDownward();
                }
            }
        }

        /// <summary>
        /// Remaps a requested direction to world axes for the camera's side so input matches the
        /// view. Locations other than Left, Back and Right leave it unchanged, and Up and Down are
        /// never remapped.
        /// </summary>
        private Direction AdjustDirection(Direction dir)
        {
            switch (camera.Location)
            {
                case Camera.CameraLocation.Left:
                    switch (dir)
                    {
                        case Direction.Forth:
                            dir = Direction.Left;
                            break;
                        case Direction.Back:
                            dir = Direction.Right;
                            break;
                        case Direction.Left:
                            dir = Direction.Back;
                            break;
                        case Direction.Right:
                            dir = Direction.Forth;
                            break;
                    }
                    break;
                // From the Back side every horizontal direction is reversed.
                case Camera.CameraLocation.Back:
                    switch (dir)
                    {
                        case Direction.Right:
                            dir = Direction.Left;
                            break;
                        case Direction.Left:
                            dir = Direction.Right;
                            break;
                        case Direction.Back:
                            dir = Direction.Forth;
                            break;
                        case Direction.Forth:
                            dir = Direction.Back;
                            break;
                    }
                    break;
                case Camera.CameraLocation.Right:
                    switch (dir)
                    {
                        case Direction.Forth:
                            dir = Direction.Right;
                            break;
                        case Direction.Back:
                            dir = Direction.Left;
                            break;
                        case Direction.Left:
                            dir = Direction.Forth;
                            break;
                        case Direction.Right:
                            dir = Direction.Back;
                            break;
                    }
                    break;
            }
            return dir;
        }

        /// <summary>
        /// Reads the keyboard once per call. Shift+Left/Right turn the camera and are checked
        /// independently of the chain that starts with Shift+Up/Down, which allows one action per
        /// call; arrow moves, Q and zoom act while held, the rest only on the frame a key goes
        /// down.
        /// </summary>
        protected virtual void ProcessPCInputs()
        {
            KeyboardState currentKeyboardState = Keyboard.GetState();

            if (currentKeyboardState.IsKeyDown(Keys.Left) &&
                (currentKeyboardState.IsKeyDown(Keys.RightShift) || currentKeyboardState.IsKeyDown(Keys.LeftShift)))
            {
                ChangeCameraYAngle(-cameraAngleIncrement);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Right) &&
                (currentKeyboardState.IsKeyDown(Keys.RightShift) || currentKeyboardState.IsKeyDown(Keys.LeftShift)))
            {
                ChangeCameraYAngle(cameraAngleIncrement);
            }
            if (currentKeyboardState.IsKeyDown(Keys.Up) &&
                (currentKeyboardState.IsKeyDown(Keys.RightShift) || currentKeyboardState.IsKeyDown(Keys.LeftShift)))
            {
                ChangeCameraXAngle(cameraAngleIncrement);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Down) &&
                (currentKeyboardState.IsKeyDown(Keys.RightShift) || currentKeyboardState.IsKeyDown(Keys.LeftShift)))
            {
                ChangeCameraXAngle(-cameraAngleIncrement);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Q))
            {
                gameOptionsDlg.Show();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Up) &&
                        currentKeyboardState.IsKeyUp(Keys.LeftShift) &&
                        currentKeyboardState.IsKeyUp(Keys.RightShift))
            {
                // Plain arrows map Up to Left (−Z), Down to Right (+Z), Left to Forth (−X) and
                // Right to Back (+X), before AdjustDirection.
                MoveCurrent(Direction.Left);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Down) &&
                        currentKeyboardState.IsKeyUp(Keys.LeftShift) &&
                        currentKeyboardState.IsKeyUp(Keys.RightShift))
            {
                MoveCurrent(Direction.Right);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Left) &&
                        currentKeyboardState.IsKeyUp(Keys.LeftShift) &&
                        currentKeyboardState.IsKeyUp(Keys.RightShift))
            {
                MoveCurrent(Direction.Forth);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Right) &&
                        currentKeyboardState.IsKeyUp(Keys.LeftShift) &&
                        currentKeyboardState.IsKeyUp(Keys.RightShift))
            {
                MoveCurrent(Direction.Back);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.PageDown) &&
                        previousKeyboardState.IsKeyUp(Keys.PageDown))
            {
                MoveCurrent(Direction.Down);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.PageUp) &&
                        previousKeyboardState.IsKeyUp(Keys.PageUp))
            {
                MoveCurrent(Direction.Up);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Enter) &&
                        previousKeyboardState.IsKeyUp(Keys.Enter))
            {
                // Enter enters Edit mode from Select, and in Edit mode attaches the block.
                if (mode != Mode.Edit)
                {
                    SetEditMode();
                }
                else
                {
                    AttachBlock();
                }
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Escape) &&
                        previousKeyboardState.IsKeyUp(Keys.Escape))
            {
                if (mode != Mode.Select)
                {
                    SetSelectMode();
                }
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Tab) &&
                        previousKeyboardState.IsKeyUp(Keys.Tab))
            {
                ChangeColor();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Space) &&
                        previousKeyboardState.IsKeyUp(Keys.Space))
            {
                ChangeBlock();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.LeftControl) &&
                        previousKeyboardState.IsKeyUp(Keys.LeftControl))
            {
                // This test comes before Ctrl+S: pressing Left Control and S in the same frame
                // rotates, while holding Control first and then pressing S saves.
                RotateBlock();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Delete) &&
                        previousKeyboardState.IsKeyUp(Keys.Delete))
            {
                DeleteBlock();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.LeftControl) &&
                        currentKeyboardState.IsKeyDown(Keys.S) &&
                        previousKeyboardState.IsKeyUp(Keys.S))
            {
                SaveBoard(QuickSaveFile);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.LeftControl) &&
                        currentKeyboardState.IsKeyDown(Keys.N) &&
                        previousKeyboardState.IsKeyUp(Keys.N))
            {
                // Ctrl+N rebuilds the board at the size in the main options.
                ResetBoard((MainOptions.BoardSize)MainOptions.Instance["Board Size"].Value);
            }
            else if (currentKeyboardState.IsKeyDown(Keys.RightControl) &&
                        currentKeyboardState.IsKeyDown(Keys.S) &&
                        previousKeyboardState.IsKeyUp(Keys.S))
            {
                SavePreset();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.RightControl) &&
                        currentKeyboardState.IsKeyDown(Keys.L) &&
                        previousKeyboardState.IsKeyUp(Keys.L))
            {
                LoadPreset();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.OemMinus))
            {
                ZoomOut();
            }
            else if (currentKeyboardState.IsKeyDown(Keys.OemPlus))
            {
                ZoomIn();
            }

            // Saved after every call so the edge checks compare against the previous poll.
            previousKeyboardState = currentKeyboardState;
        }

        /// <summary>
        /// Distance is negative; adding 6 moves it toward the −200 bound. Example: −203 + 6 = −197,
        /// clamped to −200.
        /// </summary>
        private void ZoomIn()
        {
            camera.Distance += 6f;
            camera.Distance = MathHelper.Clamp(camera.Distance, CameraMinZoom, CameraMaxZoom);
        }

        private void ZoomOut()
        {
            camera.Distance -= 6f;
            camera.Distance = MathHelper.Clamp(camera.Distance, CameraMinZoom, CameraMaxZoom);
        }

        /// <summary>
        /// Writes the current board under PlayerTagName through StorageProxy; Ctrl+S uses
        /// QuickSaveFile.
        /// </summary>
        private void SaveBoard(string file)
        {
            StorageProxy.SaveBoard(board, PlayerTagName, file);
        }

        private void SavePreset()
        {
        }

        private void LoadPreset()
        {
        }

        /// <summary>
        /// Forces Edit mode so ChangeBlock works, creating nextBlock (Type.C, since blockIndex 1
        /// becomes 2), then switches to Select and settles the selector on the board. ChangeBlock
        /// must come before SetSelectMode, which reads nextBlock.
        /// </summary>
        protected void ResetSelector()
        {
            mode = Mode.Edit;
            blockIndex = 1;
            ChangeBlock();
            SetSelectMode();
            BuildingBlock dummy = BuildingBlock.Dummy;
            dummy.position = selector.position;
            // Lifted and then dropped, so the selector ends resting on the nearest support at its
            // column.
            AdjustPositionUpward(dummy);
            AdjustPositionDownward(dummy);
            selector.position = dummy.position;

            ResetHighlight();
        }

        /// <summary>
        /// Adds a copy of nextBlock onto the block below it, or under the block above it when
        /// nothing is below. Nothing happens at the block limit, at Constants.MaxHeight or without
        /// a neighbour.
        /// </summary>
        private void AttachBlock()
        {
            if (board.Count < MaxBlocks && nextBlock.position.Y < Constants.MaxHeight)
            {
                BuildingBlock under = CollisionDetector.GetBlockUnder(board, nextBlock);
                if (under == null)
                {
                    BuildingBlock over = CollisionDetector.GetBlockOver(board, nextBlock);
                    if (over == null)
                    {
                        return;
                    }
                    
                    SoundProxy.PlaySound("click");
                    // A clone is attached so nextBlock stays free for the next placement.
                    over.AttachUnder(nextBlock.Clone() as BuildingBlock);
                    // Lifts the cursor off the piece just placed so it no longer overlaps it.
                    AdjustPositionUpward();
                }
                else
                {
                    SoundProxy.PlaySound("click");
                    under.Attach(nextBlock.Clone() as BuildingBlock);
                    AdjustPositionUpward();
                }
            }
        }

        private void AdjustPositionUpward()
        {
            AdjustPositionUpward(nextBlock);
        }

        /// <summary>
        /// Each pass adds one vertical unit, including the pass on which an upward move first tests
        /// as allowed, so the block ends one unit above that height; a block already free still
        /// rises one unit.
        /// </summary>
        private void AdjustPositionUpward(BuildingBlock block)
        {
            bool canMove = false;
            while (!canMove)
            {
                if (CollisionDetector.CanMove(board, block, Direction.Up))
                {
                    canMove = true;
                }
                block.position.Y += Constants.SpaceUnit.Y;
            }
        }

        private void AdjustPositionDownward()
        {
            AdjustPositionDownward(nextBlock);
        }

        /// <summary>
        /// Lowers the block one unit at a time while CollisionDetector allows a downward move, so
        /// it stops resting on the first support.
        /// </summary>
        private void AdjustPositionDownward(BuildingBlock block)
        {
            while (CollisionDetector.CanMove(board, block, Direction.Down))
            {
                block.position.Y -= Constants.SpaceUnit.Y;
            }
        }

        /// <summary>
        /// Detaches the block under the selector in Select mode only; a block whose Level is 0 is
        /// never detached. The selector then drops into the gap and the highlight is refreshed.
        /// </summary>
        private void DeleteBlock()
        {
            if (mode == Mode.Select)
            {
                BuildingBlock dummyBlock = BuildingBlock.Dummy;
                dummyBlock.position = selector.position;
                BuildingBlock under = CollisionDetector.GetBlockUnder(board, dummyBlock);
                if (under != null && under.Level != 0)
                {
                    SoundProxy.PlaySound("delete");
                    board.DetatchBlock(board, under);
                    AdjustPositionDownward(dummyBlock);
                    selector.position = dummyBlock.position;
                    ResetHighlight();
                }
            }
        }

        /// <summary>
        /// Buttons are edge-triggered through Util.SinglePress and form one chain, so at most one
        /// button action per update. The D-pad zoom, right-stick camera and left-stick moves are
        /// checked separately and apply while held.
        /// </summary>
        protected virtual void ProcessXBoxInputs()
        {
            GamePadState currentGamePadState = GamePad.GetState(controllingPlayer);

            if (Util.SinglePress(Buttons.Start, currentGamePadState, previousGamePadState))
            {
                gameOptionsDlg.Show();
            }
            else if (Util.SinglePress(Buttons.A, currentGamePadState, previousGamePadState))
            {
                if (mode != Mode.Edit)
                {
                    SetEditMode();
                }
                else
                {
                    AttachBlock();
                }
            }
            else if (Util.SinglePress(Buttons.B, currentGamePadState, previousGamePadState))
            {
                // B leaves Edit mode; already in Select mode it deletes the block under the
                // selector.
                if (mode != Mode.Select)
                {
                    SetSelectMode();
                }
                else
                {
                    DeleteBlock();
                }
            }
            else if (Util.SinglePress(Buttons.X, currentGamePadState, previousGamePadState))
            {
                ChangeColor();
            }
            else if (Util.SinglePress(Buttons.LeftTrigger, currentGamePadState, previousGamePadState))
            {
                RotateBlock();
            }
            else if (Util.SinglePress(Buttons.RightTrigger, currentGamePadState, previousGamePadState))
            {
                ChangeBlock();
            }
            else if (Util.SinglePress(Buttons.LeftShoulder, currentGamePadState, previousGamePadState))
            {
                MoveCurrent(Direction.Up);
            }
            else if (Util.SinglePress(Buttons.RightShoulder, currentGamePadState, previousGamePadState))
            {
                MoveCurrent(Direction.Down);
            }

            // Separate ifs: both zoom directions run if both are pressed.
            if (currentGamePadState.DPad.Up == ButtonState.Pressed)
            {
                ZoomIn();
            }
            if (currentGamePadState.DPad.Down == ButtonState.Pressed)
            {
                ZoomOut();
            }

            // Any non-zero right-stick deflection turns the camera; only the left stick has a dead
            // zone.
            if (currentGamePadState.ThumbSticks.Right.X < 0)
            {
                ChangeCameraYAngle(-cameraAngleIncrement);
            }
            else if (currentGamePadState.ThumbSticks.Right.X > 0)
            {
                ChangeCameraYAngle(cameraAngleIncrement);
            }
            if (currentGamePadState.ThumbSticks.Right.Y > 0)
            {
                ChangeCameraXAngle(cameraAngleIncrement);
            }
            else if (currentGamePadState.ThumbSticks.Right.Y < 0)
            {
                ChangeCameraXAngle(-cameraAngleIncrement);
            }

            // A diagonal stick may request two moves in one update, but the second MoveCurrent
            // runs only if more than Constants.RepeatRate ticks have passed since the first.
            if (currentGamePadState.ThumbSticks.Left.X > Tolerance)
            {
                MoveCurrent(Direction.Back);
            }
            else if (currentGamePadState.ThumbSticks.Left.X < -Tolerance)
            {
                MoveCurrent(Direction.Forth);
            }

            if (currentGamePadState.ThumbSticks.Left.Y > Tolerance)
            {
                MoveCurrent(Direction.Left);
            }
            else if (currentGamePadState.ThumbSticks.Left.Y < -Tolerance)
            {
                MoveCurrent(Direction.Right);
            }

            previousGamePadState = currentGamePadState;
        }

        /// <summary>
        /// When no pan is running, picks the active cursor as target and starts a pan if its height
        /// differs by at least CameraTolerance or it is at ground level; each later call moves
        /// LookAt.Y by 4 toward it. Only the Y of LookAt changes.
        /// </summary>
        private void UpdateCameraPosition()
        {
            Vector3 dest = camera.LookAt;
            if (cameraYDistance == 0)
            {
                if (mode == Mode.Select)
                {
                    dest = selector.position;
                }
                else
                {
                    dest = nextBlock.position;
                }
                // Example: camera at 3 units and target at 5 units differ by 2 units, below the
                // five-unit tolerance, so no pan; a target at SpaceUnit.Y pans even for that small
                // gap.
                if (dest.Y != camera.LookAt.Y && 
                    (Math.Abs(dest.Y - camera.LookAt.Y) >= CameraTolerance || dest.Y == Constants.SpaceUnit.Y))
                {
                    cameraYDistance = dest.Y - camera.LookAt.Y;
                }
            }
            else
            {
                // The sign of the remaining distance times 4. Example: a remaining 20 raises
                // LookAt.Y by 4 per update and reaches 0 after five updates.
                float step = (cameraYDistance / Math.Abs(cameraYDistance)) * 4;
                camera.LookAt = new Vector3(camera.LookAt.X, camera.LookAt.Y + step, camera.LookAt.Z);
                cameraYDistance -= step;
            }
        }

        /// <summary>
        /// An active dialog takes all updates, which freezes the highlight, camera and gameplay
        /// input; the options dialog is checked before the controls dialog.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (gameOptionsDlg.IsActive)
            {
                gameOptionsDlg.Update(gameTime);
            }
            else if (controlsDlg.IsActive)
            {
                controlsDlg.Update(gameTime);
            }
            else
            {
                highlight.Apply();
                UpdateCameraPosition();
                selector.Update(gameTime);
                ProcessXBoxInputs();
            }
        }

        /// <summary>
        /// The scene is always drawn, with at most one dialog on top; the options dialog wins if
        /// both are active.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, backgroundOffset, Color.White);
            spriteBatch.End();
            // SpriteBatch leaves its own render states, so culling, blending and depth are reset
            // for the 3D pass.
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            DrawConstructor();
            if (gameOptionsDlg.IsActive)
            {
                gameOptionsDlg.Draw();
                return;
            }
            else if (controlsDlg.IsActive)
            {
                controlsDlg.Draw();
            }
        }

        /// <summary>
        /// Plays the next track in the shuffled order unless the state is complete; this state was
        /// registered as the listener in LoadContent.
        /// </summary>
        public virtual void OnTrackStopped()
        {
            if (!IsComplete)
            {
                song = GetRandomTrack();
                SoundProxy.PlayTrack(song);
            }
        }

        /// <summary>
        /// Maps the main options' Difficulty to a presence mode; Medium and Hard map directly and
        /// any other value reports easy.
        /// </summary>
        public override GamerPresenceMode PresenceMode
        {
            get
            {
                GamerPresenceMode mode = GamerPresenceMode.DifficultyEasy;
                switch ((Options.Difficulty)MainOptions.Instance["Difficulty"].Value)
                {
                    case Options.Difficulty.Medium:
                        mode = GamerPresenceMode.DifficultyMedium;
                        break;
                    case Options.Difficulty.Hard:
                        mode = GamerPresenceMode.DifficultyHard;
                        break;
                }
                return mode;
            }
        }

        /// <summary>
        /// Block limit used by AttachBlock and the reserve count in DrawInfoPanel.
        /// </summary>
        public abstract int MaxBlocks { get; }

        /// <summary>
        /// Called from LoadContent and on Ctrl+N with the size from the main options.
        /// </summary>
        protected abstract void ResetBoard(MainOptions.BoardSize size);
    }
}
