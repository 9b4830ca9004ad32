/*
 * Keeps a ribbon tab's visibility in step with what it contains. After loading, visibility
 * listeners are attached bottom-up: leaf items to their panels, items and panels to their group
 * box, and each group box to the tab. A change in any watched element then recomputes its parent,
 * and that can cascade upward. A container is collapsed when none of its counted children is
 * Visible, and its own visibility is left alone when it is data bound. Short separators are shown
 * only when visible items lie on both sides. Around each change signalled by the view model, the
 * tab's selection is saved and then restored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fluent;
using DorveTo.Core.WPF.View.View.CustomControl;
using ShortSeparator = DorveTo.Core.WPF.View.View.CustomControl.ShortSeparator;
using RibbonTabItem = DorveTo.Core.WPF.View.View.CustomControl.RibbonTabItem;
using RibbonGroupBox = Fluent.RibbonGroupBox;

namespace DorveTo.Core.WPF.View.View.CollapsibleRibbonTab
	{
	/// <summary>
	///		Represents a tab that can collapse when its content is totally collapsed.
	/// </summary>
	public class CollapsibleRibbonTabItem : RibbonTabItem
		{
		/// <summary>
		/// One descriptor for the Visibility property of any UIElement, used to add every
		/// value-changed listener below.
		/// </summary>
		readonly DependencyPropertyDescriptor _visibilityDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(UIElement));

		/// <summary>
		/// Selection saved by the "might going to be changed" signal while the tab is visible, and
		/// restored by the "might have changed" signal.
		/// </summary>
		bool _wasTabPreviouslySelectedWhenVisible;
		
		public CollapsibleRibbonTabItem()
			{
			// DataContext must implement ICollapsibleTabChangeViewModelObservables here, or the
			// cast fails.
			Loaded += (sender, args) =>
				{
				var collapsibleTabChangeObservables = (DorveTo.Core.WPF.ViewModel.Ribbon.ICollapsibleTabChangeViewModelObservables)DataContext;

				collapsibleTabChangeObservables.CollapsibleTabMightGoingToBeChangedObservable.Subscribe(boo =>
					{
					if (Visibility == Visibility.Visible)
						_wasTabPreviouslySelectedWhenVisible = IsSelected;
					});
				
				collapsibleTabChangeObservables.CollapsibleTabMightHaveChangedObservable.Subscribe(boo =>
					{
					if(Visibility == Visibility.Visible)
						IsSelected = _wasTabPreviouslySelectedWhenVisible;
					});

				LinkVisibilityOfRibbonGroupBoxesToCollapsibleTab(this);
				};
			}

		#region PropertyChanged Listening Infras

		/// <summary>
		/// Copies Groups into a new list on each access.
		/// </summary>
		List<RibbonGroupBox> CollapsibleRibbonGroups => Groups.ToList();

		#region Auto-updaters

		#region TabItem

		static void UpdateVisibilityOfTab(CollapsibleRibbonTabItem collapsibleTab)
			{
			// A tab with no groups, or with no Visible group, becomes Collapsed, since All returns
			// true on an empty sequence.
			collapsibleTab.Visibility = collapsibleTab.CollapsibleRibbonGroups.All(tab => tab.Visibility != Visibility.Visible)
				                            ? Visibility.Collapsed
				                            : Visibility.Visible;
			}

		#endregion

		#region GroupBox

		static void UpdateVisibilityOfRibbonGroupBox(RibbonGroupBox ribbonGroupBox)
			{
			var children = ribbonGroupBox.Items.OfType<UIElement>().ToList();

			// Separators are left out of the test, so a group holding only separators collapses.
			if(BindingOperations.IsDataBound(ribbonGroupBox, VisibilityProperty) == false)
				ribbonGroupBox.Visibility = children.Where(element => !(element is ShortSeparator))
				                                    .All(element => element.Visibility != Visibility.Visible)
					                            ? Visibility.Collapsed
					                            : Visibility.Visible;

			// Runs even when the group's own Visibility is bound, because item changes can move
			// which separators are needed.
			UpdateVisibilityOfShortSeparatorsWithin(ribbonGroupBox);
			}

		#endregion

		#region Panel

		static void UpdateVisibilityOfPanel(Panel panel)
			{
			if(BindingOperations.IsDataBound(panel, VisibilityProperty) == false)
				panel.Visibility = panel.Children.Cast<UIElement>().All(element => element.Visibility != Visibility.Visible)
					                   ? Visibility.Collapsed
					                   : Visibility.Visible;
			}

		#endregion

		#region VSeparator

		static void UpdateVisibilityOfShortSeparatorsWithin(RibbonGroupBox ribbonGroupBox)
			{
			UpdateVisibilityOfShortSeparatorsWithin(ribbonGroupBox.Items.OfType<UIElement>());
			}

		/// <summary>
		/// Walks the separators left to right, one per recursion. Example: for [A, S1, B, S2, C]
		/// with A hidden, S1 has no visible item on its left and is collapsed. The walk then
		/// continues on [A, B, S2, C], so S2 weighs A and B against C.
		/// </summary>
		static void UpdateVisibilityOfShortSeparatorsWithin(IEnumerable<UIElement> groupElements)
			{
			var groupElementsAsList = groupElements.ToList();

			var indexOfFirstSeparatorOrDefault = groupElementsAsList.FindIndex(child => child is ShortSeparator);
			if(indexOfFirstSeparatorOrDefault == -1)
				return;

			UIElement foundSeparator = groupElementsAsList[indexOfFirstSeparatorOrDefault];

			// A leading separator has nothing before it, so it is always hidden, and the rest of
			// the list is checked.
			if(indexOfFirstSeparatorOrDefault == 0)
				{
				foundSeparator.Visibility = Visibility.Collapsed;
				UpdateVisibilityOfShortSeparatorsWithin(groupElementsAsList.Skip(1));
				return;
				}

			// A trailing separator is always hidden, and nothing after it remains to check.
			if(indexOfFirstSeparatorOrDefault == groupElementsAsList.Count - 1)
				{
				foundSeparator.Visibility = Visibility.Collapsed;
				return;
				}

			// Keeps the items up to the next separator. For [A, S1, B, S2, C] this yields [A, S1,
			// B], so each count covers only the neighbours between separators.
			var elementsBeforeSeparatorIncluding = groupElementsAsList.TakeWhile(child => (child is ShortSeparator == false) || (child == foundSeparator)).ToList();
			
			int count1 = elementsBeforeSeparatorIncluding.Take(indexOfFirstSeparatorOrDefault).Count(element => element.Visibility == Visibility.Visible);
			int count2 = elementsBeforeSeparatorIncluding.Skip(indexOfFirstSeparatorOrDefault + 1).Count(element => element.Visibility == Visibility.Visible);

			foundSeparator.Visibility = (count1 == 0 || count2 == 0)
				                            ? Visibility.Collapsed
				                            : Visibility.Visible;

			// A shown separator closes off the left side. A hidden one is dropped, so its left
			// items are counted together with the next separator's left side.
			UpdateVisibilityOfShortSeparatorsWithin(foundSeparator.Visibility == Visibility.Visible
				                                        ? groupElementsAsList.Skip(indexOfFirstSeparatorOrDefault + 1)
				                                        : groupElementsAsList.Where(child => child != foundSeparator));
			}

		#endregion
		#endregion

		#region Linkers of Children and Parents

		void LinkVisibilityOfRibbonGroupBoxesToCollapsibleTab(CollapsibleRibbonTabItem collapsibleTab)
			{
			foreach (var ribbonGroupBox in collapsibleTab.CollapsibleRibbonGroups)
				{
				// Children are linked and evaluated before the tab listener is added, so the
				// initial group updates don't trigger tab updates. The single
				// UpdateVisibilityOfTab at the end sets the starting state.
				LinkVisibilityOfChildrenToRibbonGroupBox(ribbonGroupBox);
				LinkVisibilityOfRibbonGroupBoxToTab(ribbonGroupBox, collapsibleTab);
				}

			UpdateVisibilityOfTab(collapsibleTab);
			}

		void LinkVisibilityOfChildrenToRibbonGroupBox(RibbonGroupBox ribbonGroupBox)
			{
			// When the group box's Visibility is bound, its children get no listeners, so item
			// changes recompute neither the box nor its separators.
			var isDataBound = BindingOperations.IsDataBound(ribbonGroupBox, VisibilityProperty);

			foreach(UIElement ribbonGroupBoxItem in ribbonGroupBox.Items.OfType<UIElement>().ToList())
				{
				var itemIsShortSeparator = false;
				
				// Nested panels are linked first. Their computed visibility then counts as an item
				// of the group box.
				if(ribbonGroupBoxItem is Panel parentPanel)
					LinkVisibilityOfChildrenToParentPanel(parentPanel);
				else if(ribbonGroupBoxItem is ShortSeparator)
					itemIsShortSeparator = true;

				// Separators get no listener: their visibility is an output of the group update,
				// not an input to it.
				if(isDataBound == false && itemIsShortSeparator == false)
					LinkVisibilityOfChildToParentRibbonGroupBox(ribbonGroupBoxItem, ribbonGroupBox);
				}

			UpdateVisibilityOfRibbonGroupBox(ribbonGroupBox);
			}

		void LinkVisibilityOfChildrenToParentPanel(Panel parentPanel)
			{
			var isDataBound = BindingOperations.IsDataBound(parentPanel, VisibilityProperty);

			foreach(UIElement child in parentPanel.Children)
				{
				// Recursion runs before the parent's update, so inner panels hold their final
				// visibility when the outer panel is computed.
				if(child is Panel childAsPanel)
					LinkVisibilityOfChildrenToParentPanel(childAsPanel);

				if(isDataBound == false)
					LinkVisibilityOfChildToParentPanel(child, parentPanel);
				}

			UpdateVisibilityOfPanel(parentPanel);
			}

		void LinkVisibilityOfRibbonGroupBoxToTab(RibbonGroupBox ribbonGroupBox, CollapsibleRibbonTabItem collapsibleTab)
			{
			_visibilityDependencyPropertyDescriptor.AddValueChanged(ribbonGroupBox, (o, args) => UpdateVisibilityOfTab(collapsibleTab));
			}

		void LinkVisibilityOfChildToParentRibbonGroupBox(UIElement child, RibbonGroupBox parentRibbonGroupBox)
			{
			_visibilityDependencyPropertyDescriptor.AddValueChanged(child, (o, args) => UpdateVisibilityOfRibbonGroupBox(parentRibbonGroupBox));
			}

		void LinkVisibilityOfChildToParentPanel(UIElement child, Panel parentPanel)
			{
			_visibilityDependencyPropertyDescriptor.AddValueChanged(child, (o, args) => UpdateVisibilityOfPanel(parentPanel));
			}
		#endregion

		#endregion
		}
	}
