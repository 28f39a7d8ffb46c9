/*
 * Pairs the failure message with the AutoCAD object id of the polyline that failed, so a catch
 * block can find that entity in the drawing again.
 */
using System;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// Exception class for polyline to feature line conversion errors.
    /// </summary>
    public class FeatureLineCreationException : Exception
    {
        /// <summary>
        /// Gets the ID of the polyline that caused the exception.
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId PolylineId { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureLineCreationException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="polylineId">The ID of the polyline that caused the exception.</param>
        public FeatureLineCreationException(string message, Autodesk.AutoCAD.DatabaseServices.ObjectId polylineId) 
            : base(message)
        {
            // The id is stored as given with no validation, so a default ObjectId passes through;
            // check IsNull before opening it.
            PolylineId = polylineId;
        }
    }
}
