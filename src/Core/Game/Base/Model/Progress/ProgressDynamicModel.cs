namespace Zaltanix.Core.Game.Base.Model.Progress
{
    /// <summary>
    /// Plain data for one user's progress: an id and the current level.
    /// </summary>
    public class ProgressDynamicModel
    {
        public string                   id;                 // id del usuario para el que es el progreso 
        public int                      currentLevel;       // Mapa actual del user
    }
}
