/*
 * Contract for control mapper UI selectables: they handle cancel and raise a cancel event. They
 * also style the disabled-highlighted state by sprite, colour or trigger, and switch automatic
 * navigation per direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper {

    public interface ICustomSelectable : ICancelHandler {

        event UnityEngine.Events.UnityAction CancelEvent;

        Sprite disabledHighlightedSprite { get; set; }
        Color disabledHighlightedColor { get; set; }
        string disabledHighlightedTrigger { get; set; }

        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }
    }
}
