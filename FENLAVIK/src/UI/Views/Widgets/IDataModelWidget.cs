/*
 * Widget bound to one data model type that announces both before and after its model changes.
 */
using FENLAVIK.Models.Data;

namespace FENLAVIK.UI.Views.Widgets
{
    public interface IDataModelWidget<M> : IBasicControl where M : DataModel
    {
        event System.EventHandler<M> DataModelChanging;

        event System.EventHandler<M> DataModelChanged;
    }
}
