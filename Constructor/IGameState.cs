using Microsoft.Xna.Framework;

namespace Constructor
{
	/// <summary>
	/// Generic interface for state to implement
	/// </summary>
	public interface IGameState
	{
		/// <summary>
		/// Get/Set the previous state (if any)
		/// </summary>
		IGameState Previous { get; set; }

		/// <summary>
		/// Get/Set the next state (if any)
		/// </summary>
		IGameState Next { get; set; }

        /// <summary>
        /// Determine whether the state has completed
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// Determine whether a game state is suspended
        /// </summary>
        bool IsSuspended { get; set; }

		/// <summary>
		/// Add a new child state to this state
		/// </summary>
		/// <param name="sub">Sub state</param>
		void Add(IGameState sub);
		
		/// <summary>
		/// Called when the GameState should load its content
		/// </summary>
        void LoadContent();

        /// <summary>
        /// Called when the GameState should unload its content
        /// </summary>
        void UnloadContent();

        /// <summary>
        /// Update function
        /// </summary>
        /// <param name="gameTime"></param>
        void Update(GameTime gameTime);

        /// <summary>
        /// Draw function
        /// </summary>
        /// <param name="gameTime"></param>
        void Draw(GameTime gameTime);

    }
}
