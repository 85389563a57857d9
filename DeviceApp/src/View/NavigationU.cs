/*
 * Wraps Xamarin.Forms push and pop calls so that repeated requests cannot push a page type that is
 * already on the stack or pop a page other than the expected one. Each method checks the shared
 * doingAction flag and the stack, sets the flag, runs an optional action, clears the flag and only
 * then navigates. The non-modal methods can also show an ActiveIndicator popup around the action
 * and the navigation.
 */
using DeviceApp.ViewModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DeviceApp.Common;


namespace DeviceApp.View
{
	public static class NavigationU
	{
		/// <summary>
		/// Shared by every method: while one call's action runs, any other call returns without
		/// navigating. It is cleared before the navigation itself, so only the action phase is
		/// guarded.
		/// </summary>
		private static bool doingAction = false;

		private static async Task DoSafePushAsync(INavigation navigation, Page page, bool showActiveIndicator, bool isPushSelf, bool animated, Func<Task> action)
		{
			if (doingAction)
			{
				return;
			}

			// Counts pages of the same runtime type on the stack: a normal push is refused if
			// there is one, a self push only if there are two or more; e.g. stack [A, B] allows
			// SafePushSelfAsync(B) but not SafePushAsync(B).
			if (navigation.NavigationStack.Where(x => x.GetType() == page.GetType()).Count() > (isPushSelf ? 1 : 0))
			{
				return;
			}

			doingAction = true;

			ActiveIndicator indicator = null;
			try
			{
				try
				{
					if (showActiveIndicator)
					{
						indicator = new ActiveIndicator();
						await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(indicator, true);
					}

					if (action != null)
					{
						await action();
					}
				}
				finally
				{
					// Cleared in finally so a throwing action does not block later navigation; the
					// exception still propagates and skips the push.
					doingAction = false;
				}
				await navigation.PushAsync(page, animated);
			}
			finally
			{
				if (showActiveIndicator && indicator != null)
				{
					// The indicator is removed in the outer finally, after the push or after a
					// failure.
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(indicator, true);
				}
			}
		}

		public static async Task SafePushAsyncWithIndicator(this INavigation navigation, Page page, bool animated = false, Func<Task> action = null)
		{
			await DoSafePushAsync(navigation, page, true, false, animated, action);
		}

		public static async Task SafePushAsync(this INavigation navigation, Page page, bool animated = false, Func<Task> action = null)
		{
			await DoSafePushAsync(navigation, page, false, false, animated, action);
		}

		public static async Task SafePushSelfAsync(this INavigation navigation, Page page, bool animated = false, Func<Task> action = null)
		{
			await DoSafePushAsync(navigation, page, false, true, animated, action);
		}
		
		private static async Task DoSafePopAsync(INavigation navigation, Type popPageType, bool showActiveIndicator, Func<Task> action, bool animated)
		{
			if (doingAction)
			{
				return;
			}

			var last = navigation.NavigationStack.LastOrDefault();
			if (last == null)
			{
				return;
			}
			// Pops only when the top page's runtime type is exactly popPageType; an empty stack or
			// any other type, including a subclass, makes the call do nothing.
			if (last.GetType() != popPageType)
			{
				return;
			}

			doingAction = true;

			ActiveIndicator indicator = null;
			try
			{
				try
				{
					if (showActiveIndicator)
					{
						indicator = new ActiveIndicator();
						await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(indicator, true);
					}

					if (action != null)
					{
						await action();
					}
				}
				finally
				{
					doingAction = false;
				}
				await navigation.PopAsync(animated);
			}
			finally
			{
				if (showActiveIndicator && indicator != null)
				{
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(indicator, true);
				}
			}
		}

		public static async Task SafePopAsyncWithIndicator(this INavigation navigation, Type popPageType, Func<Task> action = null, bool animated = true)
		{
			await DoSafePopAsync(navigation, popPageType, true, action, animated);
		}

		public static async Task SafePopAsync(this INavigation navigation, Type popPageType, Func<Task> action = null, bool animated = true)
		{
			await DoSafePopAsync(navigation, popPageType, false, action, animated);
		}

		public static async Task SafePushModalAsync(this INavigation navigation, Page page, bool animated = false, Func<Task> action = null)
		{
			if (doingAction)
			{
				return;
			}

			// Each modal entry is cast to NavigationPage and compared by its CurrentPage; a modal
			// that is not a NavigationPage makes the cast throw.
			if (navigation.ModalStack.Where(x => ((NavigationPage)x).CurrentPage.GetType() == page.GetType()).Count() > 0)
			{
				return;
			}

			doingAction = true;
			try
			{
				if (action != null)
				{
					await action();
				}
			}
			finally
			{
				doingAction = false;
			}
			// The page is wrapped in a new ControlAppNavigationPage before the modal push.
			await navigation.PushModalAsync(new ControlAppNavigationPage(page), animated);
		}

		public static async Task SafePopModalAsync(this INavigation navigation, Type popPageType, bool animated = true, Func<Task> action = null)
		{
			if (doingAction)
			{
				return;
			}

			var last = navigation.ModalStack.LastOrDefault();
			if (last == null)
			{
				return;
			}

			// Same check as the non-modal pop, applied to the CurrentPage of the top modal.
			if (((NavigationPage)last).CurrentPage.GetType() != popPageType)
			{
				return;
			}

			doingAction = true;
			try
			{
				if (action != null)
				{
					await action();
				}
			}
			finally
			{
				doingAction = false;
			}
			await navigation.PopModalAsync(animated);
		}
	}
}
