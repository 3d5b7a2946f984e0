/*
 * Turns an event of a view into an ICommand call for XAML. Attaching looks the event up by name
 * with reflection, binds the private OnEvent method to a delegate of that event's handler type and
 * subscribes it. Detaching removes the same delegate. The event and the delegate are kept in
 * fields between those two calls, so one instance serves one view at a time.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace TaxiApp.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named EventName; the event's
    /// arguments go through Converter, when one is set, to become the command's parameter.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private EventInfo eventInfo;
        private Delegate eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // EventName is read only here, so it must be set before the behavior is attached;
            // changing it later has no effect until the next attach. An unknown name throws
            // instead of attaching silently.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}'");
            var onEvent = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes (object, object), so by delegate variance it fits any handler type
            // whose sender and argument types are reference types, such as
            // EventHandler<TextChangedEventArgs>.
            eventHandler = onEvent.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The null check covers a detach after an attach that threw before eventInfo was set.
            eventInfo?.RemoveEventHandler(bindable, eventHandler);
            eventHandler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // Without a Converter the raw event arguments become the parameter; the converter is
            // given no parameter and no culture.
            var parameter = Converter != null ? Converter.Convert(eventArgs, typeof(object), null, null) : eventArgs;
            // Nothing runs when Command is unset or when CanExecute refuses the parameter.
            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }
}
