/*
 * What the shared tree nodes and component rows ask of their editor. Two editors use them:
 * CydeVio.PipeDataManager (this folder's MainViewModel and Model) and NorriLix.PipeDataEditor
 * (its own MainViewModel and Model); each implements these two interfaces.
 */
using System;
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace CydeVio.PipeDataManager
{
    public interface IModel
    {
        DBObject OpenObject(ObjectId id, OpenMode mode);
        bool NameExists(string name, Type partType, Network network);
        string[] GetAlignmentNames();
        string[] GetSurfaceNames();
        string[] GetStyleNames(ComponentType type);
    }

    public interface IMainViewModel
    {
        bool IsInitializing { get; }
        EditMode SelectedEditMode { get; }
        void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e);
        void OnMessageBoxDisplayRequest(MessageBoxDisplayEventArgs e);
    }
}
