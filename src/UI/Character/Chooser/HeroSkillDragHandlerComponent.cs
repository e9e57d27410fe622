/*
 * Forwards begin-drag, drag and end-drag pointer events from this object to the assigned
 * HeroSkillComponent, so another object can start a skill drag. When no component is assigned,
 * each event is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MW2.UI.Character.Chooser
{
    public class HeroSkillDragHandlerComponent : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public HeroSkillComponent heroSkillComponent;
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            (this.heroSkillComponent as IBeginDragHandler)?.OnBeginDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            (this.heroSkillComponent as IEndDragHandler)?.OnEndDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            (this.heroSkillComponent as IDragHandler)?.OnDrag(eventData);
        }
    }
}
