// Stands in for what Android's page renderers do around navigation: Appearing and Disappearing as
// pages are pushed, popped or made MainPage (or a modal page), and keyboard focus (Focus(),
// Unfocus() and taps reach VisualElement.IsFocusedPropertyKey here). Runs on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Android.Headless;
using Xamarin.Forms;

namespace DeviceStandIn
{
    sealed class PageTracker
    {
        readonly ConditionalWeakTable<Element, object> hooked = new ConditionalWeakTable<Element, object>();
        readonly ConditionalWeakTable<Page, object> watched = new ConditionalWeakTable<Page, object>();
        List<Page> shown = new List<Page>();
        Application application;
        bool syncPosted;

        public VisualElement Focused { get; private set; }

        public void Attach(Application app)
        {
            application = app;
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Schedule();
            };
            app.ModalPushed += (s, e) => Schedule();
            app.ModalPopped += (s, e) => Schedule();
            Schedule();
        }

        // The pages on screen, outermost first: the top modal page or MainPage, then each
        // container's current page down to the page the user sees.
        public List<Page> Chain()
        {
            var chain = new List<Page>();
            var main = application?.MainPage;
            if (main == null)
                return chain;
            var modals = main.Navigation.ModalStack;
            Page page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                if (page is FlyoutPage flyout)
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else if (page is IPageContainer<Page> container)
                    page = container.CurrentPage;
                else
                    page = null;
            }
            return chain;
        }

        public void Schedule()
        {
            if (syncPosted)
                return;
            syncPosted = true;
            UiThread.Main.Post(() => Sync());
        }

        // Sends Disappearing to the pages that left the screen (innermost first) and Appearing to
        // the ones that came (outermost first). Page.SendAppearing ignores a page already shown.
        // Returns whether any page came or went.
        public bool Sync()
        {
            syncPosted = false;
            var chain = Chain();
            foreach (var page in chain)
                WatchContainer(page);
            var gone = shown.Where(p => !chain.Contains(p)).Reverse().ToList();
            var come = chain.Where(p => !shown.Contains(p)).ToList();
            shown = chain;
            if (Focused != null && chain.Count > 0 && !IsInside(Focused, chain[chain.Count - 1]))
                SetFocus(Focused, false);
            // One page's handler throwing does not keep the others from their events.
            ExceptionDispatchInfo error = null;
            foreach (var page in gone)
                Guard(() => ((IPageController)page).SendDisappearing(), ref error);
            foreach (var page in come)
            {
                Hook(page);
                Guard(() => ((IPageController)page).SendAppearing(), ref error);
            }
            error?.Throw();
            return gone.Count > 0 || come.Count > 0;
        }

        // Gives focus to an element (taking it from the one that had it) or takes it away, as the
        // platform does for Focus(), Unfocus() and a tap. Read-only and disabled inputs take none.
        public bool SetFocus(VisualElement element, bool focus)
        {
            if (focus)
            {
                if (!element.IsEnabled || (element is InputView input && input.IsReadOnly))
                    return false;
                if (Focused != null && Focused != element)
                    SetFocus(Focused, false);
                Focused = element;
                element.SetValue(VisualElement.IsFocusedPropertyKey, true);
                return true;
            }
            if (Focused == element)
                Focused = null;
            element.SetValue(VisualElement.IsFocusedPropertyKey, false);
            return true;
        }

        // Makes Focus() and Unfocus() work on the element and everything below it, now and later.
        public void Hook(Element element)
        {
            if (element == null || hooked.TryGetValue(element, out _))
                return;
            hooked.Add(element, null);
            if (element is VisualElement visual)
                visual.FocusChangeRequested += (s, e) => e.Result = SetFocus(visual, e.Focus);
            if (element is Page page)
                page.DescendantAdded += (s, e) => Hook(e.Element);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Hook(child);
        }

        void WatchContainer(Page page)
        {
            if (!(page is IPageContainer<Page>) && !(page is FlyoutPage))
                return;
            if (watched.TryGetValue(page, out _))
                return;
            watched.Add(page, null);
            page.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail)
                    || e.PropertyName == nameof(FlyoutPage.IsPresented))
                    Schedule();
            };
        }

        static void Guard(Action action, ref ExceptionDispatchInfo error)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                error = error ?? ExceptionDispatchInfo.Capture(e);
            }
        }

        static bool IsInside(Element element, Element ancestor)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e == ancestor)
                    return true;
            }
            return false;
        }
    }
}
