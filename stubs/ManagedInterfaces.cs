// Stand-in for the maker's common library (ManagedInterfaces) and the menu shell's service
// registry: only the members that Lornevia.MenuManagement calls.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Lornevia.CommonAndInterfaces.ManagedInterfaces
{
    public interface IServiceLocator
    {
        object LocateService(Type serviceType);
    }

    /// <summary>
    /// Stand-in for the menu shell's service registry: services are added by type and found by
    /// LocateService, which gives null for a type that was never added.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service)
        {
            _services[serviceType] = service;
        }

        public object LocateService(Type serviceType)
        {
            object service;
            return _services.TryGetValue(serviceType, out service) ? service : null;
        }
    }

    public interface IParameterUser
    {
        void OnParameterChanged(object sender, ButtonParameterEventArgs e);
    }

    /// <summary>
    /// What a menu reads from an item.
    /// </summary>
    public interface IMenuItemNode
    {
        XmlNode ItemNode { get; }
        string ItemName { get; }
        bool IsVisible { get; }
    }

    public enum InputStatus
    {
        Locked
    }

    public enum PlusMinusState
    {
        None
    }

    /// <summary>
    /// Keeps the enabled flag and the button index; the stand-in takes the other arguments and
    /// drops them, since nothing here reads them.
    /// </summary>
    public class ButtonParameterEventArgs : EventArgs
    {
        public ButtonParameterEventArgs(bool enabledChanged, bool enabled, bool valueChanged, bool visibleChanged,
            InputStatus inputStatus, object value, string valueText, int index, PlusMinusState plusMinusState,
            bool pressed, bool selected, bool blinking, string title)
        {
            Enabled = enabled;
            Index = index;
        }

        public bool Enabled { get; private set; }
        public int Index { get; private set; }
    }
}
