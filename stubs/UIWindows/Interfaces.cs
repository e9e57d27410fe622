// Stand-in for the window framework (UnityEngine.UI.Windows): the interfaces the game uses or implements.
using System.Collections.Generic;

namespace UnityEngine.UI.Windows {

    public interface IWindowObject { }

    public interface IWindow { }

    /// <summary>A window taking part in flows (the source of DoFlow, the owner of a function's routes).</summary>
    public interface IFunctionIteration { }

    /// <summary>Data sent through WindowSystem.SendManualEvent to every open window and component.</summary>
    public interface IManualEvent { }

    /// <summary>Marks an object that owns resources loaded through WindowSystemResources.</summary>
    public interface IResourceReference { }

    /// <summary>Marks an object with loadable resources.</summary>
    public interface ILoadableObject { }

    /// <summary>Gives the resource that WindowSystemResources.LoadRefCounter loads when no resource is passed.</summary>
    public interface ILoadableResource {
        ResourceBase GetResource();
    }

    public interface IWindowNavigation {
        bool IsVisible();
        void NavigationSetCustomContainer(IWindowNavigation container);
        void SetHoverEnter();
    }

    /// <summary>A window that shows a tutorial wait on a component.</summary>
    public interface IWaitForClickOnElementWindow {
        void OnParametersPass(Components.IInteractableComponent component, object iterationIndex);
    }

}

namespace UnityEngine.UI.Windows.Components {

    public interface IComponent { }

    public interface IComponentElement { }

    public interface IComponentParameters { }

    public interface ITextComponent {
        ITextComponent SetText(string text);
        ITextComponent SetValue(long value);
    }

    public interface IImageComponent {
        void SetImage(Sprite sprite, System.Action onDataLoaded = null, System.Action onComplete = null, System.Action onFailed = null);
    }

    public interface IButtonComponent { }

    public interface IHoverableComponent { }

    public interface IInteractableComponent {
        bool IsInteractable();
        bool IsInteractableAndHasEvents();
        bool IsHoverCursorDefaultOnInactive();
        bool IsNavigationControlSide(NavigationSide side);
        void SetHoverEnter();
        void SetHoverExit();
        RectTransform GetRectTransform();
        WindowBase GetWindow();
    }

    public interface IInteractableControllerComponent {
        void Click();
    }

    /// <summary>A list child showing the list's loading progress (0..100).</summary>
    public interface IListLoadingProgressValue {
        void SetValue(int value);
    }

    /// <summary>A carousel item told its index and how to select it.</summary>
    public interface ICarouselItem {
        void OnSelect(int index, System.Action<int> callback);
    }

    public interface ICarouselItemAlpha {
        void SetCarouselAlpha(float value);
    }

    public interface ICarouselItemCanvas {
        void SetSiblingIndex(int index);
    }

    public interface ICarouselItemSelectable {
        void OnElementSelected(int index);
        void OnElementDeselected(int index);
    }

}

namespace UnityEngine.UI.Windows.Modules {

    /// <summary>A window or component that names its default navigation element for console input.</summary>
    public interface IConsoleSelector {
        IWindowNavigation GetNavigationDefault();
    }

}

namespace UnityEngine.UI.Windows.Plugins.Localization {

    public interface ILocalizationService { }

}
