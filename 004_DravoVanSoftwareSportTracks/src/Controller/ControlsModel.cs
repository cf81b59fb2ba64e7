using System.ComponentModel;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Events;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Controller
{
    /// <summary>
    /// Defines a way to read and write to a Control and its associated model
    /// </summary>
    interface IControlModelAccessor : IModelAccessor
    {
        /// <summary>
        /// Write the value to the control
        /// </summary>
        void UpdateControl();
        /// <summary>
        /// Write the value to the model
        /// </summary>
        void UpdateModel();
    }

    /// <summary>
    /// Defines an object that can be read from and written to
    /// </summary>
    interface IModelAccessor
    {
        /// <summary>
        /// Indicates whether the model is currently being updated.
        /// Allows the control writer to not update the control too if it was the one that updated the model
        /// </summary>
        bool IsUpdatingModel { get; }
        /// <summary>
        /// The object this accessor reads and writes to
        /// </summary>
        object Model { get; set; }
        /// <summary>
        /// Event to notify when the model changes.
        /// </summary>
        event PropertyChangedEventHandler ModelValueChanged;
    }
}
