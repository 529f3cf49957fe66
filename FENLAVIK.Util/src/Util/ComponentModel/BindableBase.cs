/*
 * Base class for objects that announce property changes in two stages. A derived setter calls
 * SetProperty, which raises PropertyChanging with the old and new values and lets any handler
 * cancel. If none cancels, it stores the value and raises PropertyChanged. Both events are raised
 * one handler at a time, so a handler that throws is logged and the rest still run. One logger is
 * shared by every instance.
 */
using FENLAVIK.Util.Log;
using System;
using System.Runtime.CompilerServices;

namespace FENLAVIK.Util.ComponentModel
{
    public abstract class BindableBase : INotifyPropertyValueChanged
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public event PropertyValueChangingEventHandler PropertyChanging;
        public event PropertyValueChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns true only when the field was written. Object.Equals treats two nulls as equal
        /// and compares boxed values by value, so setting 5 over 5 raises nothing and returns
        /// false. A cancel also leaves storage untouched.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Object.Equals(storage, value))
                return false;

            PropertyValueChangingEventArgs e = OnPropertyChanging(this, propertyName, storage, value);

            // A handler that sets Cancel and then throws still cancels, unless a later handler
            // clears the flag, because the exception only skips the break.
            if (e.Cancel)
                return false;

            var oldValue = storage;
            storage = value;
            var newValue = storage;

            OnPropertyChanged(this, propertyName, oldValue, newValue);

            return true;
        }

        protected virtual PropertyValueChangingEventArgs OnPropertyChanging(object sender,
                                                                        string propertyName,
                                                                        object oldValue,
                                                                        object newValue)
        {
            PropertyValueChangingEventArgs e = new PropertyValueChangingEventArgs(propertyName, oldValue, newValue);

            if (PropertyChanging != null)
            {
                // Handlers are called in subscription order, and the first one that sets Cancel
                // stops the others from being called.
                foreach (PropertyValueChangingEventHandler eventHandler in PropertyChanging.GetInvocationList())
                {
                    try
                    {
                        eventHandler(sender, e);

                        if (e.Cancel)
                        {
                            Logger.LogInfo("{0}:{1}:Canceled invoking PropertyChanging for {2}[Old={3}, New={4}].", nameof(BindableBase), nameof(OnPropertyChanged), propertyName, oldValue, newValue);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("{0}:{1}:Error invoking PropertyChanging for {2}[Old={3}, New={4}]. Exception:{5}{6}", nameof(BindableBase), nameof(OnPropertyChanged), propertyName, oldValue, newValue, Environment.NewLine, ex.ToString());
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Builds the args, calls each PropertyChanged handler in turn and returns the args;
        /// SetProperty discards this return value.
        /// </summary>
        protected virtual PropertyValueChangedEventArgs OnPropertyChanged(object sender, 
                                                                        string propertyName,
                                                                        object oldValue,
                                                                        object newValue)
        {
            PropertyValueChangedEventArgs e = new PropertyValueChangedEventArgs(propertyName, oldValue, newValue);
            if (PropertyChanged != null)
            {
                foreach (PropertyValueChangedEventHandler eventHandler in PropertyChanged.GetInvocationList())
                {
                    try
                    {
                        eventHandler(sender, e);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("{0}:{1}:Error invoking PropertyChanged for {2}[Old={3}, New={4}]. Exception:{5}{6}", nameof(BindableBase), nameof(OnPropertyChanged), propertyName, oldValue, newValue, Environment.NewLine, ex.ToString());
                    }
                }
            }
            return e;
        }
        protected virtual void ClearPropertyChangedHandlers()
        {
            // Inside the declaring class a field-like event can be assigned, so this drops every
            // subscriber at once, including any dispatcher forwarding changes from this object.
            PropertyChanging = null;
            PropertyChanged = null;
        }
    }
}
