namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands
{
    /// <summary>
    /// One undoable route edit: Do applies it (again after an undo), Undo reverts it; commands
    /// are undone in the reverse order they were done.
    /// </summary>
    public interface IEditCommand
    {
        /// <summary>
        /// Name of the edit shown in the undo and redo buttons.
        /// </summary>
        string CommandText { get; }
        void Do();
        void Undo();
    }
}
