/*
 * Supplies the rate-us flow step for end-match screens. Each public variant forwards to
 * INTERNAL_FlowFunctionRateUs with fixed hide and hideWait flags. Variants that take
 * onFunctionEnds receive a FlowFunctionRateUsRoutes, built from the RateUsScreen and the function
 * index it reports, when that screen finishes.
 */
using System;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Flow;
using MW2.UI.Functions.RateUs.RateUs;

namespace MW2.UI.Mobile.Multiplayer.EndMatch
{
   public class EndMatchScreenBase : MultiplayerContainer
   {
       /// <summary>
       /// Wraps the rate-us window and the exit index it reported, for the onFunctionEnds callback.
       /// </summary>
       public class FlowFunctionRateUsRoutes : WindowRoutes
       {
           public FlowFunctionRateUsRoutes(IFunctionIteration window, int index) : base(window, index) { }
       }

       public virtual RateUsScreen FlowFunctionRateUs(Action<FlowFunctionRateUsRoutes> onFunctionEnds)
      {
          return INTERNAL_FlowFunctionRateUs(false, false, onFunctionEnds, null);
      }

      public virtual RateUsScreen FlowHideFunctionRateUs(Action<FlowFunctionRateUsRoutes> onFunctionEnds)
      {
          return INTERNAL_FlowFunctionRateUs(true, false, onFunctionEnds, null);
      }

      public virtual RateUsScreen FlowWaitHideFunctionRateUs(Action<FlowFunctionRateUsRoutes> onFunctionEnds)
      {
          return INTERNAL_FlowFunctionRateUs(true, true, onFunctionEnds, null);
      }

      public virtual RateUsScreen FlowFunctionRateUs()
      {
          return INTERNAL_FlowFunctionRateUs(false, false, null);
      }

      public virtual RateUsScreen FlowHideFunctionRateUs()
      {
          return INTERNAL_FlowFunctionRateUs(true, false, null);
      }

      public virtual RateUsScreen FlowWaitHideFunctionRateUs()
      {
          return INTERNAL_FlowFunctionRateUs(true, true, null);
      }

       /// <summary>
       /// With hide and hideWait both true, this screen hides first and RateUsScreen opens in the
       /// Hide callback. newWindow is set inside that callback, so the returned value depends on
       /// whether Hide calls back before returning.
       /// </summary>
       RateUsScreen INTERNAL_FlowFunctionRateUs(bool hide, bool hideWait, Action<FlowFunctionRateUsRoutes> onFunctionEnds, Action<RateUsScreen> onParametersPassCall = null)
       {
           RateUsScreen newWindow = null;
           // The same two ids are passed to OnDoTransition below, so the attach item and the
           // transition refer to the same link.
           var item = FlowSystem.GetAttachItem(232, 248);
           if (hide == true && hideWait == true)
           {
               this.Hide(() =>
               {
                   if (onFunctionEnds != null)
                       newWindow = WindowSystem.Show<RateUsScreen>(w =>
                       {
                           WindowSystem.RegisterFunctionCallback(w, (index) =>
                           {
                               onFunctionEnds(new FlowFunctionRateUsRoutes(w, index));
                           });
                       }, item, onParametersPassCall);
                   else
                       newWindow = WindowSystem.Show<RateUsScreen>(null, item, onParametersPassCall);

                   WindowSystem.OnDoTransition(item.index, 232, 248, hide);
               }, item);
           }
           else
           {
               // Without onFunctionEnds, RateUsScreen is shown with no function callback.
               if (onFunctionEnds != null)
                   newWindow = WindowSystem.Show<RateUsScreen>(w =>
                   {
                       WindowSystem.RegisterFunctionCallback(w, (index) =>
                       {
                           onFunctionEnds(new FlowFunctionRateUsRoutes(w, index));
                       });
                   }, item, onParametersPassCall);
               else
                   newWindow = WindowSystem.Show<RateUsScreen>(null, item, onParametersPassCall);
               
               WindowSystem.OnDoTransition(item.index, 232, 248, hide);
               // With hide but no wait, RateUsScreen is shown first and this screen is hidden
               // afterwards using the same attach item.
               if (hide == true)
               {
                   this.Hide(item);
               }
           }
           return newWindow;
       }

    }
}
