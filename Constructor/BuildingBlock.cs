/*
 * Models a brick or baseplate as a grid of cells (Link) sized from its Type, where each cell
 * records the block stacked on top and the block hanging beneath. Attaching maps the other block's
 * footprint, taken from its world position and orientation, onto this grid through GetLink and
 * GetLinkIndex. It marks one head cell Live and the rest Taken, and registers the block in the
 * static AllBlocks list shared by every instance. UC and DC read attachments back from the Live
 * cells and, when assigned, replay them through Attach, so a whole structure can be rebuilt from
 * nested arrays. Detaching looks for the holding block one level below, then one level above,
 * clears its cells and removes the dead block and everything linked to it from AllBlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Constructor
{
    /// <summary>
    /// A place holder for every block to be built.
    /// Needs robust equals method to compare 2 objects.
    /// </summary>
    public sealed class BuildingBlock : DefaultGameObject, ICloneable
    {
        private Orientation orient;
        /// <summary>
        /// Grid width in cells, set by the T setter; with nz it fixes the size of grid as nx rows
        /// of nz links.
        /// </summary>
        internal int nx;
        internal int nz;
        /// <summary>
        /// Jagged array indexed [x][z] in the block's own frame; it stays null until T is assigned,
        /// so grid-walking members need T set first.
        /// </summary>
        internal Link[][] grid;
        private Type type = Type.C;

        #region Properties
        public int Level
        {
            get
            {
                // Height divided by one vertical unit and truncated toward zero, so a block at 2.7
                // units up reports level 2; detaching uses this to search the neighbouring levels.
                return (int)(position.Y / Constants.SpaceUnit.Y);
            }
        }

        public int Nx
        { get { return nx; } }

        public int Nz
        { get { return nz; } }

        public Type T
        {
            get { return type; }
            set
            {
                // Plain bricks are two cells wide and as long as the enum's numeric value, so
                // Type.C (4) gives a 2x4 grid; the switch below overrides boards to squares and E
                // to a single cell.
                this.nx = 2;
                this.nz = (int)value;
                this.type = value;
                switch (value)
                {
                    case Type.Board: this.nx = 50; this.nz = 50; break;
                    case Type.TinyBoard: this.nx = 10; this.nz = 10; break;
                    case Type.SmallBoard: this.nx = 20; this.nz = 20; break;
                    case Type.MediumBoard: this.nx = 30; this.nz = 30; break;
                    case Type.E: this.nx = 1; this.nz = 1; break;
                }

                // Rebuilds the grid for the new size, which drops every attachment recorded on the
                // old grid.
                Init();

                model = BlockFactory.GetModelForBlock(this.type);
            }
        }

        public Orientation Orient
        {
            get
            {
                return this.orient;
            }
            set
            {
                // Type E blocks keep orientation D; the assignment is ignored for them.
                if (this.type != Type.E)
                {
                    this.orient = value;
                    if (value == Orientation.D)
                    {
                        // D means no turn about Y and R means a quarter turn, which also swaps
                        // which axis the nx and nz extents lie along in Attach and GetLinkIndex.
                        this.orientation.Y = 0;
                    }
                    else
                    {
                        this.orientation.Y = MathHelper.PiOver2;
                    }
                }
            }
        }

        /// <summary>
        /// Blank marks the cached code as not yet resolved from the colour field.
        /// </summary>
        private Colour c = Colour.Blank;

        public Colour C
        {
            get
            {
                // Derives the code lazily from the XNA colour the first time it is read and caches
                // it; a colour outside the list leaves it Blank, so it is tried again on the next
                // read.
                if (this.c == Colour.Blank)
                {
                    if (this.color == Color.White)
                    {
                        this.c = Colour.W;
                    }
                    else if (this.color == Color.DarkGreen)
                    {
                        this.c = Colour.DG;
                    }
                    else if (this.color == Color.DarkOrange)
                    {
                        this.c = Colour.O;
                    }
                    else if (this.color == Color.Yellow)
                    {
                        this.c = Colour.Y;
                    }
                    else if (this.color == Color.Red)
                    {
                        this.c = Colour.R;
                    }
                    else if (this.color == Color.Gray)
                    {
                        this.c = Colour.Gr;
                    }
                    else if (this.color == Color.Blue)
                    {
                        this.c = Colour.B;
                    }
                    else if (this.color == Color.Green)
                    {
                        this.c = Colour.G;
                    }
                    else if (this.color == Color.DarkGray)
                    {
                        this.c = Colour.LG;
                    }
                }

                return this.c;
            }
            set
            {
                // Blank has no case, so assigning it leaves the colour field unchanged.
                switch (value)
                {
                    case Colour.W: this.color = Color.White; break;
                    case Colour.Y: this.color = Color.Yellow; break;
                    case Colour.O: this.color = Color.DarkOrange; break;
                    case Colour.DG: this.color = Color.DarkGreen; break;
                    case Colour.G: this.color = Color.Green; break;
                    case Colour.Gr: this.color = Color.Gray; break;
                    case Colour.R: this.color = Color.Red; break;
                    case Colour.B: this.color = Color.Blue; break;
                    case Colour.LG: this.color = Color.DarkGray; break;
                }

                this.c = value;
            }
        }

        /// <summary>
        /// Excluded from XmlSerializer output because the value is rebuilt from the grid rather
        /// than stored.
        /// </summary>
        [XmlIgnore]
        public BuildingBlock[] UC
        {
            get
            {
                List<BuildingBlock> upBlocks = new List<BuildingBlock>();

                for (int i = 0; i < this.grid.Length; i++ )
                {
                    for (int j = 0; j < this.grid[i].Length; j++)
                    {
                        // Only the head cell of each attached block is Live, so each block on top
                        // is listed once even though it covers several cells.
                        if (this.grid[i][j].type == BuildingBlock.Link.Type.Live)
                        {
                            if (this.grid[i][j].uplink != null)
                            {
                                upBlocks.Add(this.grid[i][j].uplink);
                            }
                        }
                    }
                }

                return upBlocks.ToArray();
            }
            set
            {
                // Each block is placed from its own position, so this block's position, T and
                // Orient must already be set before assignment.
                foreach (BuildingBlock b in value)
                {
                    Attach(b);
                }
            }
        }

        [XmlIgnore]
        public BuildingBlock[] DC
        {
            get
            {
                List<BuildingBlock> dwnBlocks = new List<BuildingBlock>();

                for (int i = 0; i < this.grid.Length; i++)
                {
                    for (int j = 0; j < this.grid[i].Length; j++)
                    {
                        // Mirrors UC but reads downType and downlink, listing each block hanging
                        // beneath once.
                        if (this.grid[i][j].downType == BuildingBlock.Link.Type.Live)
                        {
                            if (this.grid[i][j].downlink != null)
                            {
                                dwnBlocks.Add(this.grid[i][j].downlink);
                            }
                        }
                    }
                }

                return dwnBlocks.ToArray();
            }
            set
            {
                foreach (BuildingBlock b in value)
                {
                    // Records each block as hanging beneath this one, using the same footprint
                    // mapping as UC.
                    AttachUnder(b);
                }
            }
        }

        public bool HasAttachedUnder
        {
            get
            {
                bool hasAttachments = false;
                for (int i = 0; i < this.nx; i++)
                {
                    for (int j = 0; j < this.nz; j++)
                    {
                        // Checks downlink alone, not downType, so Taken cells count too; it stops
                        // at the first hit.
                        if (this.grid[i][j] != null && this.grid[i][j].downlink != null)
                        {
                            return true;
                        }
                    }
                }

                return hasAttachments;
            }
        }
        #endregion

        #region Virtual Properties
        public float MinLeft
        {
            get
            {
                // The play area is centred on the block's position, so the left limit mirrors the
                // right one.
                return -this.MaxRight;
            }
        }

        public float MaxRight
        {
            get
            {
                // Half the extent beyond the central two cells: a 50-cell board gives 48 × half a
                // unit, that is 24 units either side, while a two-wide brick gives 0.
                return (this.nx - 2) * (Constants.SpaceUnit.X / 2);
            }

        }

        public float MaxBack
        {
            get
            {
                // Same rule along Z: nz of 4 gives 2 × half a unit, one unit back from the centre.
                return (this.nz - 2) * (Constants.SpaceUnit.Z / 2);
            }

        }

        public float MinFront
        {
            get
            {
                return -this.MaxBack;
            }
            
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Leaves the grid null; callers such as the content reader must assign T before any grid
        /// access.
        /// </summary>
        public BuildingBlock()
            : base((Model)null)
        {

        }

        private void Init()
        {
            // Each row gets nz cells, so grid.Length is nx and grid[0].Length is nz, which
            // GetLinkIndex relies on for its bounds test.
            this.grid = new Link[this.nx][];

            for (int i = 0; i < this.nx; i++)
            {
                this.grid[i] = new Link[this.nz];
            }

            for (int i = 0; i < this.nx; i++)
            {
                for (int j = 0; j < this.nz; j++)
                {
                    // A fresh Link has type and downType both Empty, the first enum value, and
                    // null links.
                    this.grid[i][j] = new Link();
                }
            }

            // Set on every Init, so the X rotation is reapplied whenever T changes.
            this.orientation.X = -MathHelper.PiOver2;
        }

        public BuildingBlock(Model model, Type type)
            : base(model)
        {
            // The T setter sizes the grid and assigns model from BlockFactory, replacing the model
            // just passed to the base constructor.
            this.T = type;

            Init();

            if (this.orient == Orientation.R)
            {
                this.orientation.Y = MathHelper.PiOver2;
            }
        }

        /// <summary>
        /// The first cell that lands on this grid becomes Live and registers the block in
        /// AllBlocks; later cells become Taken. child decides whether the cells record the block as
        /// above (uplink, type) or below (downlink, downType).
        /// </summary>
        private void Attach(BuildingBlock nextBlock, bool child)
        {
            // Becomes true once the first on-grid cell is marked, so later cells of the same
            // footprint become Taken instead of Live.
            bool head = false;
            BuildingBlock linkBlock = nextBlock;

            if (nextBlock.Orient == Orientation.D)
            {
                // Integer halving centres the footprint on the block's position: a 2x4 brick at
                // (x, z) starts one unit left and two units in front, covering x-1 and x and z-2
                // through z+1.
                float leftX = nextBlock.position.X - (nextBlock.nx / 2) * Constants.SpaceUnit.X;
                float frontZ = nextBlock.position.Z - (nextBlock.nz / 2) * Constants.SpaceUnit.Z;

                for (int i = 0; i < nextBlock.nx; i++)
                {
                    for (int j = 0; j < nextBlock.nz; j++)
                    {
                        Link link = GetLink(leftX + (Constants.SpaceUnit.X * i), frontZ + (Constants.SpaceUnit.Z * j));
                        // Cells of the footprint that fall outside this grid return null and are
                        // skipped; if none land, the block is not added to AllBlocks.
                        if (link != null)
                        {
                            if (!head)
                            {
                                if (child) link.type = BuildingBlock.Link.Type.Live; else link.downType = BuildingBlock.Link.Type.Live;
                                head = true;
                                // Registration happens only with the head cell, so each attachment
                                // adds the block once.
                                AllBlocks.Add(nextBlock);
                            }
                            else
                            {
                                if (child) link.type = BuildingBlock.Link.Type.Taken; else link.downType = BuildingBlock.Link.Type.Taken;
                            }

                            if (child)
                            {
                                link.uplink = linkBlock;
                            }
                            else
                            {
                                link.downlink = linkBlock;
                            }
                        }
                    }
                }
            }
            else
            {
                // For orientation R the extents swap, with nz along X and nx along Z, so a turned
                // 2x4 brick spans four cells in X and two in Z.
                float leftX = nextBlock.position.X - (nextBlock.nz / 2) * Constants.SpaceUnit.Z;
                float frontZ = nextBlock.position.Z - (nextBlock.nx / 2) * Constants.SpaceUnit.X;

                for (int i = 0; i < nextBlock.nz; i++)
                {
                    for (int j = 0; j < nextBlock.nx; j++)
                    {
                        Link link = GetLink(leftX + (Constants.SpaceUnit.X * i), frontZ + (Constants.SpaceUnit.Z * j));
                        if (link != null)
                        {
                            if (!head)
                            {
                                if (child) link.type = BuildingBlock.Link.Type.Live; else link.downType = BuildingBlock.Link.Type.Live;
                                head = true;
                                AllBlocks.Add(nextBlock);
                            }
                            else
                            {
                                if (child) link.type = BuildingBlock.Link.Type.Taken; else link.downType = BuildingBlock.Link.Type.Taken;
                            }

                            if (child)
                            {
                                link.uplink = linkBlock;
                            }
                            else
                            {
                                link.downlink = linkBlock;
                            }
                        }
                    }
                }
            }
        }

        internal void AttachUnder(BuildingBlock nextBlock)
        {
            Attach(nextBlock, false);
        }

        internal void Attach(BuildingBlock nextBlock)
        {
            Attach(nextBlock, true);
        }

        /// <summary>
        /// Converts a world point to grid indices relative to this block's centre; for example, on
        /// a 50-cell board an X offset of 3 units gives 3 + 25 = 28.
        /// </summary>
        private Vector2 GetLinkIndex(float x, float z)
        {
            float hdx = x - this.position.X;
            float hdz = z - this.position.Z;

            int gx = -1;
            int gz = -1;
            int gxc = this.nx / 2;
            int gzc = this.nz / 2;

            if (this.Orient == Orientation.D)
            {
                // The cast truncates toward zero, so offsets between -1 and 1 unit both map to the
                // centre cell.
                gx = (int)(hdx / Constants.SpaceUnit.X) + gxc;
                gz = (int)(hdz / Constants.SpaceUnit.Z) + gzc;
            }
            else
            {
                // A turned block keeps its grid in its own frame, so world X selects the z index
                // and world Z the x index.
                gz = (int)(hdx / Constants.SpaceUnit.X) + gzc;
                gx = (int)(hdz / Constants.SpaceUnit.Z) + gxc;
            }

            // Any index outside the grid collapses both parts to -1, a single sentinel GetLink can
            // test on X alone.
            if (gx < 0 || gx >= this.grid.Length || gz < 0 || gz >= this.grid[0].Length)
            {
                gz = -1;
                gx = -1;
            }
            return new Vector2(gx, gz);
        }

        internal Link GetLink(float x, float z)
        {
            Vector2 idx = this.GetLinkIndex(x, z);

            Link link = null;
            if (idx.X != -1)
            {
                // Vector2 holds floats, so the indices are cast back to int; they come from whole
                // numbers and convert exactly.
                link = this.grid[(int)idx.X][(int)idx.Y];
            }

            return link;
        }
        #endregion

        #region Methods
        public object Clone()
        {
            // The constructor gives the copy a fresh empty grid, so attachments and AllBlocks
            // registration are not carried over.
            BuildingBlock bl = new BuildingBlock(this.model, this.type);
            bl.position = this.position;
            bl.orientation = this.orientation;
            // Assigned after orientation, so the Orient setter rewrites orientation.Y from the
            // orientation value.
            bl.Orient = this.Orient;
            bl.rotation = this.rotation;
            bl.color = this.color;
            bl.scale = this.scale;

            return bl;
        }

        private bool DeleteAttachedBlock(BuildingBlock board, BuildingBlock deadBlock)
        {
            bool isUp = false;
            // A block on top is held by a block one level lower, so only that level is searched.
            List<BuildingBlock> blocks = CollisionDetector.GetBlocksForLevel(board, deadBlock.Level - 1);
            BuildingBlock old = null;

            foreach (BuildingBlock bl in blocks)
            {
                Link[][] g = bl.grid;

                for (int i = 0; i < g.Length; i++)
                {
                    for (int j = 0; j < g[i].Length; j++)
                    {
                        // The break only leaves the inner loop; the checks below stop the outer
                        // loops once the holder is found.
                        if (g[i][j].uplink == deadBlock)
                        {
                            old = bl;
                            break;
                        }
                    }

                    if (old != null)
                    {
                        break;
                    }
                }

                if (old != null)
                {
                    break;
                }
            }

            if (old != null)
            {
                // Every cell of the holder that points at the dead block is cleared, covering its
                // Live head cell and its Taken cells alike.
                for (int i = 0; i < old.grid.Length; i++)
                {
                    for (int j = 0; j < old.grid[i].Length; j++)
                    {
                        if (old.grid[i][j].uplink == deadBlock)
                        {
                            CleanUp(deadBlock);
                            old.grid[i][j].uplink = null;

                            // The cell's state for the block on top goes back to Empty; what hangs
                            // below keeps its own.
                            old.grid[i][j].type = Link.Type.Empty;
                        }
                    }
                }

                // True tells DetatchBlock the holder was found below, so it does not also search
                // above.
                isUp = true;
            }

            return isUp;
        }

        private void CleanUp(BuildingBlock block)
        {
            // Removes the block, then recurses through everything stacked on it or hanging beneath
            // it, so a whole sub-structure leaves AllBlocks together.
            AllBlocks.Remove(block);

            foreach (BuildingBlock b in block.UC)
                CleanUp(b);

            foreach (BuildingBlock n in block.DC)
                CleanUp(n);

        }

        private bool DeleteAttachedUnderBlock(BuildingBlock board, BuildingBlock deadBlock)
        {
            bool isDown = false;
            // A block hanging beneath is held by a block one level higher, the mirror of
            // DeleteAttachedBlock.
            List<BuildingBlock> blocks = CollisionDetector.GetBlocksForLevel(board, deadBlock.Level + 1);
            BuildingBlock old = null;

            foreach (BuildingBlock bl in blocks)
            {
                Link[][] g = bl.grid;

                for (int i = 0; i < g.Length; i++)
                {
                    for (int j = 0; j < g[i].Length; j++)
                    {
                        if (g[i][j].downlink == deadBlock)
                        {
                            old = bl;
                            break;
                        }
                    }

                    if (old != null)
                    {
                        break;
                    }
                }

                if (old != null)
                {
                    break;
                }
            }

            if (old != null)
            {
                for (int i = 0; i < old.grid.Length; i++)
                {
                    for (int j = 0; j < old.grid[i].Length; j++)
                    {
                        if (old.grid[i][j].downlink == deadBlock)
                        {
                            old.grid[i][j].downlink = null;
                            CleanUp(deadBlock);
                            // Only the downward state of each cell is reset; anything stacked on
                            // the holder keeps its uplink and type.
                            old.grid[i][j].downType = Link.Type.Empty;
                        }
                    }
                }

                isDown = true;
            }

            return isDown;
        }

        public void DetatchBlock(BuildingBlock board, BuildingBlock deadBlock)
        {
            // Level 0 blocks are never detached; otherwise a holder below is tried first and the
            // level above is searched only when none is found.
            if (deadBlock.Level > 0 && !DeleteAttachedBlock(board, deadBlock))
                DeleteAttachedUnderBlock(board, deadBlock);
        }
        #endregion
        public int Count
        {
            get
            {
                // Reads the static list, so every instance returns the same total of registered
                // blocks.
                return BuildingBlock.AllBlocks.Count;
            }
        }

        /// <summary>
        /// Shared by all instances: Attach adds to it, CleanUp removes from it, and Reset empties
        /// it.
        /// </summary>
        internal static readonly List<BuildingBlock> AllBlocks = new List<BuildingBlock>();

        /// <summary>
        /// A single-cell Type E block with no model, built once when the class is first used.
        /// </summary>
        public static BuildingBlock Dummy = new BuildingBlock(null, BuildingBlock.Type.E);

        public bool AllEquals(BuildingBlock obj)
        {
            bool eq = false;

            BuildingBlock bl = obj as BuildingBlock;

            if (bl != null &&
                this.position.Equals(bl.position) &&
                this.nx == bl.nx &&
                this.nz == bl.nz &&
                this.C == bl.C)
            {
                // Orientation is ignored when nz is 2; with nx fixed at 2 for plain bricks, that
                // is the square 2x2 brick, which looks the same either way.
                if (this.nz == 2 || this.orient == bl.orient)
                {
                    eq = this.Count == bl.Count;

                    if (eq)
                        for (int i = 0; i < this.nx; i++)
                            for (int j = 0; j < this.nz; j++)
                                if (!this.grid[i][j].Equals(bl.grid[i][j]))
                                {
                                    eq = false;
                                    return eq;
                                }

                    if (eq)
                    {

                        for (int i = 0; i < this.nx; i++)
                        {
                            for (int j = 0; j < this.nz; j++)
                            {
                                // Recursion starts only from head cells, so each attached block is
                                // compared once rather than once per covered cell.
                                if (this.grid[i][j].type == BuildingBlock.Link.Type.Live || this.grid[i][j].downType == BuildingBlock.Link.Type.Live)
                                {
                                    if (this.grid[i][j].uplink != null && this.grid[i][j].type == BuildingBlock.Link.Type.Live)
                                    {
                                        // Every attachment compared must match, so one wrong
                                        // block makes the whole structure unequal.
                                        eq = eq && this.grid[i][j].uplink.AllEquals(bl.grid[i][j].uplink);
                                    }
                                    if (this.grid[i][j].downlink != null && this.grid[i][j].downType == BuildingBlock.Link.Type.Live)
                                    {
                                        eq = eq && this.grid[i][j].downlink.AllEquals(bl.grid[i][j].downlink);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return eq;
        }

        public static void Reset()
        {
            // Empties the shared registry; grids already linked between blocks are left as they
            // are.
            BuildingBlock.AllBlocks.Clear();
        }

        public override bool Equals(object obj)
        {
            bool eq = false;
            BuildingBlock bl = obj as BuildingBlock;

            if (bl != null)
            {
                // Position alone decides equality, so two different blocks at the same spot
                // compare equal; AllEquals is the deep comparison.
                eq = this.position.Equals(bl.position);
            }

            return eq;
        }
		
		#region Link class
        /// <summary>
        /// Represents a single cell on Building block.
        /// </summary>
        public sealed class Link
        {
            /// <summary>
            /// Start from zero 0...2
            /// </summary>
            public enum Type
            {
                Empty,                
                Taken,                
                Live,                
            }
            
            /// <summary>
            /// Downlink for the current link, null if no blocks attached underneath
            /// </summary>
            public BuildingBlock downlink;
            
            /// <summary>
            /// Uplink for the current link, null if no blocks attached on top
            /// </summary>
            public BuildingBlock uplink;
            
            /// <summary>
            /// Type of the link. Can be used to identify wheather it has an attachpoint or a placeholder for block or a Dead/None link
            /// </summary>
            public Type type;

            /// <summary>
            /// Type of the link for the block attached underneath; type stands for the block on top.
            /// </summary>
            public Type downType;

            /// <summary>
            /// Pretty print
            /// </summary>
            /// <returns>A stirng describing the current link</returns>
            public override string ToString()
            {
                // Shows only the state for the block on top; downType does not appear.
                return this.type.ToString();
            }

            /// <summary>
            /// Overrides object.Equals
            /// </summary>
            /// <param name="obj">Another link to be compared with</param>
            /// <returns>true if they are equals, false otherwise</returns>
            public override bool Equals(object obj)
            {
                bool eq = false;


                Link bl = obj as Link;

                // Both cell states must match before any links are compared; a mismatch leaves eq
                // false.
                if (bl != null && this.type == bl.type && this.downType == bl.downType)
                {
                    if (this.downlink != null)
                    {
                        if (bl.downlink != null)
                        {
                            // Attached blocks are compared by position only, not deeply, so this
                            // stays shallow.
                            eq = this.downlink.position.Equals(bl.downlink.position);
                        }
                    }
                    else
                    {
                        if (bl.downlink == null)
                        {
                            eq = true;
                        }
                    }

                    if (eq)
                    {

                        if (this.uplink != null)
                        {
                            if (bl.uplink != null)
                            {
                                // Reached only when the downlinks matched; the uplinks must then
                                // be both null or share a position.
                                eq = this.uplink.position.Equals(bl.uplink.position);
                            }
                            else
                            {
                                eq = false;
                            }
                        }
                        else
                        {
                            if (bl.uplink != null)
                            {
                                eq = false;
                            }
                        }
                    }
                }

                return eq;
            }

            /// <summary>
            /// A shared link with both states Empty and no attachments.
            /// </summary>
            public static Link Null = new Link();
        }

        #endregion

        /// <summary>
        /// Orientation for BuildingBlock,
		/// 0 deg for Down (0)
		/// 90 deg for Right (1)
        /// </summary>
        public enum Orientation
        {
            /// <summary>
            /// D is the first value and so the default for a new block's orient field.
            /// </summary>
            D,
            R
        }

        /// <summary>
        /// Type for BuildingBlock,
		/// n for n blocks
		/// </summary>
        public enum Type
        {
            /// <summary>
            /// The numbers for A to F double as brick length in cells through the T setter; E's
            /// value is replaced by a 1x1 size there.
            /// </summary>
            A = 1,
            B = 2,
            C = 4,
            D = 10,
            E = 11,
            F = 12,
            Board = 20,
            MediumBoard = 21,
            SmallBoard = 22,
            TinyBoard = 23,
        }

        /// <summary>
        /// Colour for BuildingBlock,
		/// W for White
		/// 
		/// </summary>
        public enum Colour
        {
            W,
            Y,
            DG,
            G,
            Gr,
            O,
            B,
            R,
            LG,
            /// <summary>
            /// Not a real colour: it means the code has not yet been matched to the colour field.
            /// </summary>
            Blank,
        }
    }
}
