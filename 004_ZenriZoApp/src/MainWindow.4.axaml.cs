/*
 * Builds small Avalonia control trees for MainWindow's markup. Each Build method is a static
 * factory that takes an optional service provider and returns a new root control with its bindings
 * already attached. Every Build method first calls CreateContext and then uses that context as
 * shared state while it works. It creates controls, pushes each one as the current parent while
 * its properties are set, and resolves each binding with the target property set only for the
 * length of that one ProvideValue call. Bindings with a path read properties through change
 * notification, and bindings without a path use the whole data context.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;

namespace ZenriZo.App;

public partial class MainWindow : Window, IShell
{
	private partial class XamlClosure_8
	{
		/// <summary>
		/// Creates the context object that every Build method below shares for one build. The
		/// result carries the caller's service provider, a one-element object array holding
		/// xt.za.Singleton, and the window's resource URI, so relative lookups resolve against
		/// MainWindow's markup.
		/// </summary>
		public static CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> CreateContext(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = new CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow>(P_0, new object[1] { CompiledAvaloniaXaml.xt.za.Singleton }, "avares://ZenriZo/MainWindow.axaml");
			// A null provider is accepted. The context is still returned, but its RootObject stays
			// unset, and any lookup that needs the window root then has nothing to find.
			if (P_0 != null)
			{
				// The root-object service is optional. If the provider does not supply it, the
				// context is returned without a root, the same as in the null-provider case.
				object service = P_0.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
				if (service != null)
				{
					service = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)service).RootObject;
					// This is an explicit cast, so a root object that is not a MainWindow throws
					// InvalidCastException here instead of leaving the root unset.
					xamlIlContext.RootObject = (global::ZenriZo.App.MainWindow)service;
				}
			}
			return xamlIlContext;
		}

		/// <summary>
		/// Builds a TextBlock whose text and opacity both come from the current data context. The
		/// text is a plain property binding. The opacity goes through a converter, so the text's
		/// visibility depends on a property of the item, not on a fixed value.
		/// </summary>
		public static object Build_2(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = CreateContext(P_0);
			// The new control is stored as IntermediateRoot before anything else, so code
			// resolving against the context during this build can reach the control under
			// construction.
			xamlIlContext.IntermediateRoot = new global::Avalonia.Controls.TextBlock();
			global::System.ComponentModel.ISupportInitialize isupportInitialize = (global::System.ComponentModel.ISupportInitialize)xamlIlContext.IntermediateRoot;
			// BeginInit stops the control from finishing initialization while properties and
			// bindings are still being applied. EndInit at the end of the method releases it. The
			// two calls must stay paired, or the control stays in the initializing state.
			isupportInitialize.BeginInit();
			global::Avalonia.Controls.TextBlock textBlock = (global::Avalonia.Controls.TextBlock)xamlIlContext.IntermediateRoot;
			// The TextBlock becomes the current parent, so bindings resolved inside see it as
			// their nearest element. It is popped again just before EndInit.
			xamlIlContext.PushParent(textBlock);
			global::System.ComponentModel.ISupportInitialize isupportInitialize2 = isupportInitialize;
			global::Avalonia.Controls.TextBlock textBlock2 = textBlock;
			global::Avalonia.Controls.TextBlock textBlock3 = textBlock;
			global::Avalonia.StyledProperty<string> textProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			// The binding path is a single step that uses the property returned by kcw. It is read
			// through an accessor that follows INotifyPropertyChanged, so the text updates when
			// the source raises the change event.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.kcw(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			// ProvideValue reads the target property from the context, so it is set just before
			// the call and cleared right after. If it were left set, a later binding in the same
			// context would see the wrong target.
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value = compiledBindingExtension.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock3).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty, (global::Avalonia.Data.BindingBase)value);
			global::Avalonia.StyledProperty<double> opacityProperty = global::Avalonia.Visual.OpacityProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.kcz(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			// The converter is set on the extension before ProvideValue, so the CompiledBinding it
			// returns already carries the converter. Setting it after the call would not affect
			// the binding already created.
			compiledBindingExtension2.Converter = global::ZenriZo.App.ViewModels.Converters.AvailableOpacity;
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Visual.OpacityProperty;
			global::Avalonia.Data.CompiledBinding value2 = compiledBindingExtension2.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock2).Bind((global::Avalonia.AvaloniaProperty)(object)opacityProperty, (global::Avalonia.Data.BindingBase)value2);
			// The pop matches the PushParent above, leaving the parent stack as it was when the
			// method began.
			xamlIlContext.PopParent();
			isupportInitialize2.EndInit();
			return textBlock;
		}

		/// <summary>
		/// Builds a full-width button whose content is a horizontal row of two text blocks. The
		/// button's command comes from the window's view model, and the item's own data context is
		/// passed as the command parameter.
		/// </summary>
		public static object Build_3(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = CreateContext(P_0);
			xamlIlContext.IntermediateRoot = new global::Avalonia.Controls.Button();
			global::System.ComponentModel.ISupportInitialize isupportInitialize = (global::System.ComponentModel.ISupportInitialize)xamlIlContext.IntermediateRoot;
			isupportInitialize.BeginInit();
			global::Avalonia.Controls.Button button = (global::Avalonia.Controls.Button)xamlIlContext.IntermediateRoot;
			xamlIlContext.PushParent(button);
			global::System.ComponentModel.ISupportInitialize isupportInitialize2 = isupportInitialize;
			global::Avalonia.Controls.Button button2 = button;
			// The viewerAction style class is added, so any style that targets that class applies
			// to this button.
			button2.Classes!.Add("viewerAction");
			button2.HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch;
			button2.HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Left;
			// An immutable brush with a fixed color replaces the default button background.
			button2.Background = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u);
			// A uniform 2-pixel padding on all four sides keeps the content close to the button
			// edge.
			button2.Padding = new global::Avalonia.Thickness(2.0, 2.0, 2.0, 2.0);
			global::Avalonia.Controls.Button button3 = button2;
			global::Avalonia.StyledProperty<global::System.Windows.Input.ICommand> commandProperty = global::Avalonia.Controls.Button.CommandProperty;
			// This path does not start at the item. It walks up to the nearest Window ancestor
			// (level 0), reads that window's DataContext as an Avalonia property, and casts it to
			// MainWindowViewModel. From there it follows the properties returned by kdf and kdm.
			// If the window's data context is not a MainWindowViewModel, the cast step cannot go
			// further, so the command stays unresolved.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Ancestor(typeof(global::Avalonia.Controls.Window), 0).Property(global::Avalonia.StyledElement.DataContextProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).TypeCast<global::ZenriZo.App.ViewModels.MainWindowViewModel>().Property(CompiledAvaloniaXaml.XamlIlHelpers.kdf(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Property(CompiledAvaloniaXaml.XamlIlHelpers.kdm(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandProperty;
			global::Avalonia.Data.CompiledBinding value = compiledBindingExtension.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)button3).Bind((global::Avalonia.AvaloniaProperty)(object)commandProperty, (global::Avalonia.Data.BindingBase)value);
			global::Avalonia.Controls.Button button4 = button2;
			// An extension with no path binds to the data context itself. Here that means the
			// whole item object becomes the command parameter, so the command shared on the view
			// model can tell which row was clicked.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
			xamlIlContext.ProvideTargetProperty = (global::Avalonia.StyledProperty<object>)global::Avalonia.Controls.Button.CommandParameterProperty;
			global::Avalonia.Data.CompiledBinding value2 = compiledBindingExtension2.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			// This binding is passed to lek together with the button, instead of going through the
			// Bind call used for the other properties.
			global::CompiledAvaloniaXaml.XamlDynamicSetters.lek(button4, value2);
			global::Avalonia.Controls.Button button5 = button2;
			global::Avalonia.Controls.StackPanel stackPanel = new global::Avalonia.Controls.StackPanel();
			global::Avalonia.Controls.StackPanel stackPanel2 = stackPanel;
			((global::System.ComponentModel.ISupportInitialize)stackPanel).BeginInit();
			// The StackPanel is assigned as the button's content right after its BeginInit, before
			// its own properties and children are set. Its EndInit comes only after both text
			// blocks are finished.
			button5.Content = stackPanel;
			global::Avalonia.Controls.StackPanel stackPanel3 = stackPanel2;
			global::Avalonia.Controls.StackPanel stackPanel4 = stackPanel3;
			// The StackPanel is pushed on top of the button, so the parent stack now holds the
			// button and then the panel. Each child text block is pushed above these two in turn.
			xamlIlContext.PushParent(stackPanel4);
			stackPanel4.Orientation = global::Avalonia.Layout.Orientation.Horizontal;
			// Horizontal orientation with 6 pixels of spacing puts the two text blocks side by
			// side with a 6-pixel gap between them.
			stackPanel4.Spacing = 6.0;
			global::Avalonia.Controls.StackPanel stackPanel5 = stackPanel4;
			global::Avalonia.Controls.Controls children = stackPanel4.Children;
			global::Avalonia.Controls.TextBlock textBlock = new global::Avalonia.Controls.TextBlock();
			global::Avalonia.Controls.TextBlock textBlock2 = textBlock;
			((global::System.ComponentModel.ISupportInitialize)textBlock).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children).Add((global::Avalonia.Controls.Control)textBlock);
			global::Avalonia.Controls.TextBlock textBlock3 = textBlock2;
			global::Avalonia.Controls.TextBlock textBlock4 = textBlock3;
			xamlIlContext.PushParent(textBlock4);
			global::Avalonia.Controls.TextBlock textBlock5 = textBlock4;
			global::Avalonia.StyledProperty<string> textProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			// The first text block shows the value of the property returned by kdp on the item,
			// updated through property-change notification.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.kdp(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value3 = compiledBindingExtension3.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock5).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty, (global::Avalonia.Data.BindingBase)value3);
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)textBlock3).EndInit();
			// The second child is added to the same panel through stackPanel5, which refers to the
			// same StackPanel instance as stackPanel4.
			global::Avalonia.Controls.Controls children2 = ((global::Avalonia.Controls.Panel)stackPanel5).Children;
			global::Avalonia.Controls.TextBlock textBlock7 = new global::Avalonia.Controls.TextBlock();
			global::Avalonia.Controls.TextBlock textBlock8 = textBlock7;
			((global::System.ComponentModel.ISupportInitialize)textBlock7).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children2).Add((global::Avalonia.Controls.Control)textBlock7);
			global::Avalonia.Controls.TextBlock textBlock9 = textBlock8;
			textBlock4 = textBlock9;
			xamlIlContext.PushParent(textBlock4);
			global::Avalonia.Controls.TextBlock textBlock10 = textBlock4;
			global::Avalonia.StyledProperty<string> textProperty2 = global::Avalonia.Controls.TextBlock.TextProperty;
			// The second text block binds to the property returned by kds on the same item.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension4 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.kds(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value4 = compiledBindingExtension4.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock10).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty2, (global::Avalonia.Data.BindingBase)value4);
			// Wrapping together with a 190-pixel MaxWidth lets long text flow onto new lines
			// instead of widening the row. For example, text 400 pixels wide at one line wraps
			// onto at least three lines of at most 190 pixels each.
			textBlock10.TextWrapping = global::Avalonia.Media.TextWrapping.Wrap;
			textBlock10.MaxWidth = 190.0;
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)textBlock7).EndInit();
			// The two pops remove the panel and then the button, leaving the parent stack empty in
			// the same order the items were pushed.
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)stackPanel).EndInit();
			xamlIlContext.PopParent();
			isupportInitialize2.EndInit();
			return button;
		}

		/// <summary>
		/// Builds a plain TextBlock whose text is bound to the property returned by kfc on the data
		/// context. It has no other settings.
		/// </summary>
		public static object Build_4(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = CreateContext(P_0);
			xamlIlContext.IntermediateRoot = new global::Avalonia.Controls.TextBlock();
			global::System.ComponentModel.ISupportInitialize isupportInitialize = (global::System.ComponentModel.ISupportInitialize)xamlIlContext.IntermediateRoot;
			isupportInitialize.BeginInit();
			global::Avalonia.Controls.TextBlock textBlock = (global::Avalonia.Controls.TextBlock)xamlIlContext.IntermediateRoot;
			xamlIlContext.PushParent(textBlock);
			global::System.ComponentModel.ISupportInitialize isupportInitialize2 = isupportInitialize;
			global::Avalonia.Controls.TextBlock textBlock2 = textBlock;
			global::Avalonia.StyledProperty<string> textProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.kfc(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value = compiledBindingExtension.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock2).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty, (global::Avalonia.Data.BindingBase)value);
			xamlIlContext.PopParent();
			isupportInitialize2.EndInit();
			return textBlock;
		}

		/// <summary>
		/// Builds a wrapping TextBlock that shows the data context object itself instead of one of
		/// its properties.
		/// </summary>
		public static object Build_5(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = CreateContext(P_0);
			xamlIlContext.IntermediateRoot = new global::Avalonia.Controls.TextBlock();
			global::System.ComponentModel.ISupportInitialize isupportInitialize = (global::System.ComponentModel.ISupportInitialize)xamlIlContext.IntermediateRoot;
			isupportInitialize.BeginInit();
			global::Avalonia.Controls.TextBlock textBlock = (global::Avalonia.Controls.TextBlock)xamlIlContext.IntermediateRoot;
			xamlIlContext.PushParent(textBlock);
			global::System.ComponentModel.ISupportInitialize isupportInitialize2 = isupportInitialize;
			global::Avalonia.Controls.TextBlock textBlock2 = textBlock;
			global::Avalonia.Controls.TextBlock textBlock3 = textBlock;
			global::Avalonia.StyledProperty<string> textProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			// With no path, the binding's source is the whole data context. The value the
			// TextBlock shows is therefore whatever the item becomes when converted for the
			// string-typed Text property.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value = compiledBindingExtension.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock3).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty, (global::Avalonia.Data.BindingBase)value);
			// Wrapping lets long text break onto several lines. The margin adds 2 pixels above and
			// 2 pixels below each block, and none at the sides, so stacked entries stay slightly
			// apart.
			textBlock2.TextWrapping = global::Avalonia.Media.TextWrapping.Wrap;
			textBlock2.Margin = new global::Avalonia.Thickness(0.0, 2.0, 0.0, 2.0);
			xamlIlContext.PopParent();
			isupportInitialize2.EndInit();
			return textBlock;
		}

		/// <summary>
		/// Builds a three-column grid row. The first column is a fixed-width dimmed label, the
		/// middle column is stretchy text that trims with an ellipsis, and the last column is text
		/// sized to fit its content.
		/// </summary>
		public static object Build_6(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = CreateContext(P_0);
			xamlIlContext.IntermediateRoot = new global::Avalonia.Controls.Grid();
			global::System.ComponentModel.ISupportInitialize isupportInitialize = (global::System.ComponentModel.ISupportInitialize)xamlIlContext.IntermediateRoot;
			isupportInitialize.BeginInit();
			global::Avalonia.Controls.Grid grid = (global::Avalonia.Controls.Grid)xamlIlContext.IntermediateRoot;
			xamlIlContext.PushParent(grid);
			global::System.ComponentModel.ISupportInitialize isupportInitialize2 = isupportInitialize;
			global::Avalonia.Controls.Grid grid2 = grid;
			global::Avalonia.Controls.Grid grid3 = grid;
			// The columns are 28 pixels fixed, one star, and Auto. The star column takes whatever
			// width is left. For example, in a 300-pixel-wide grid whose third text needs 40
			// pixels, the middle column gets 300 − 28 − 40 = 232 pixels.
			global::Avalonia.Controls.ColumnDefinitions columnDefinitions = new global::Avalonia.Controls.ColumnDefinitions();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.ColumnDefinition>)(object)columnDefinitions).Capacity = 3;
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.ColumnDefinition>)(object)columnDefinitions).Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(28.0, global::Avalonia.Controls.GridUnitType.Pixel)));
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.ColumnDefinition>)(object)columnDefinitions).Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1.0, global::Avalonia.Controls.GridUnitType.Star)));
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.ColumnDefinition>)(object)columnDefinitions).Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0.0, global::Avalonia.Controls.GridUnitType.Auto)));
			grid3.ColumnDefinitions = columnDefinitions;
			// The first text block is never given a Grid.Column value, so it falls into column 0,
			// the 28-pixel column.
			global::Avalonia.Controls.Controls children = ((global::Avalonia.Controls.Panel)grid2).Children;
			global::Avalonia.Controls.TextBlock textBlock = new global::Avalonia.Controls.TextBlock();
			global::Avalonia.Controls.TextBlock textBlock2 = textBlock;
			((global::System.ComponentModel.ISupportInitialize)textBlock).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children).Add((global::Avalonia.Controls.Control)textBlock);
			global::Avalonia.Controls.TextBlock textBlock3 = textBlock2;
			global::Avalonia.Controls.TextBlock textBlock4 = textBlock3;
			xamlIlContext.PushParent(textBlock4);
			global::Avalonia.Controls.TextBlock textBlock5 = textBlock4;
			global::Avalonia.Controls.TextBlock textBlock6 = textBlock4;
			global::Avalonia.StyledProperty<string> textProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.klo(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value = compiledBindingExtension.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock6).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty, (global::Avalonia.Data.BindingBase)value);
			// A fixed opacity of 0.7 shows this first column at reduced strength next to the other
			// two.
			textBlock5.Opacity = 0.7;
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)textBlock).EndInit();
			global::Avalonia.Controls.Controls children2 = ((global::Avalonia.Controls.Panel)grid2).Children;
			global::Avalonia.Controls.TextBlock textBlock7 = new global::Avalonia.Controls.TextBlock();
			global::Avalonia.Controls.TextBlock textBlock8 = textBlock7;
			((global::System.ComponentModel.ISupportInitialize)textBlock7).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children2).Add((global::Avalonia.Controls.Control)textBlock7);
			global::Avalonia.Controls.TextBlock textBlock9 = textBlock8;
			textBlock4 = textBlock9;
			xamlIlContext.PushParent(textBlock4);
			// The column is set after the block is added to the grid's children but before its
			// bindings are applied. It only needs to be set before layout runs.
			global::Avalonia.Controls.Grid.SetColumn((global::Avalonia.Controls.Control)textBlock4, 1);
			global::Avalonia.Controls.TextBlock textBlock11 = textBlock4;
			global::Avalonia.StyledProperty<string> textProperty2 = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.klr(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value2 = compiledBindingExtension2.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock11).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty2, (global::Avalonia.Data.BindingBase)value2);
			// Because the star column has a bounded width, text that is too long is cut off and
			// ends with an ellipsis instead of pushing the third column out of view.
			textBlock11.TextTrimming = global::Avalonia.Media.TextTrimming.CharacterEllipsis;
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)textBlock7).EndInit();
			global::Avalonia.Controls.Controls children3 = ((global::Avalonia.Controls.Panel)grid2).Children;
			global::Avalonia.Controls.TextBlock textBlock12 = new global::Avalonia.Controls.TextBlock();
			global::Avalonia.Controls.TextBlock textBlock13 = textBlock12;
			((global::System.ComponentModel.ISupportInitialize)textBlock12).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children3).Add((global::Avalonia.Controls.Control)textBlock12);
			global::Avalonia.Controls.TextBlock textBlock14 = textBlock13;
			textBlock4 = textBlock14;
			xamlIlContext.PushParent(textBlock4);
			// The third text block goes in the Auto column. It keeps its full width, and any
			// shortage of space is taken from the star column.
			global::Avalonia.Controls.Grid.SetColumn((global::Avalonia.Controls.Control)textBlock4, 2);
			global::Avalonia.Controls.TextBlock textBlock15 = textBlock4;
			global::Avalonia.StyledProperty<string> textProperty3 = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.klu(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value3 = compiledBindingExtension3.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock15).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty3, (global::Avalonia.Data.BindingBase)value3);
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)textBlock12).EndInit();
			// This pops the grid, the last item on the parent stack. EndInit then completes the
			// grid after all three children are in place.
			xamlIlContext.PopParent();
			isupportInitialize2.EndInit();
			return grid;
		}

		/// <summary>
		/// Builds a labelled picker: a dimmed text label above a ComboBox that stretches to full
		/// width. The ComboBox's items, selection and item display text are all bound to the data
		/// context.
		/// </summary>
		public static object Build_7(global::System.IServiceProvider P_0)
		{
			CompiledAvaloniaXaml.XamlIlContext.Context<global::ZenriZo.App.MainWindow> xamlIlContext = CreateContext(P_0);
			xamlIlContext.IntermediateRoot = new global::Avalonia.Controls.StackPanel();
			global::System.ComponentModel.ISupportInitialize isupportInitialize = (global::System.ComponentModel.ISupportInitialize)xamlIlContext.IntermediateRoot;
			isupportInitialize.BeginInit();
			global::Avalonia.Controls.StackPanel stackPanel = (global::Avalonia.Controls.StackPanel)xamlIlContext.IntermediateRoot;
			xamlIlContext.PushParent(stackPanel);
			// Spacing of 2 pixels separates the label from the ComboBox. A 6-pixel bottom margin
			// separates this group from whatever follows it.
			stackPanel.Spacing = 2.0;
			stackPanel.Margin = new global::Avalonia.Thickness(0.0, 0.0, 0.0, 6.0);
			global::System.ComponentModel.ISupportInitialize isupportInitialize2 = isupportInitialize;
			global::Avalonia.Controls.StackPanel stackPanel2 = stackPanel;
			global::Avalonia.Controls.Controls children = ((global::Avalonia.Controls.Panel)stackPanel).Children;
			global::Avalonia.Controls.TextBlock textBlock = new global::Avalonia.Controls.TextBlock();
			global::Avalonia.Controls.TextBlock textBlock2 = textBlock;
			((global::System.ComponentModel.ISupportInitialize)textBlock).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children).Add((global::Avalonia.Controls.Control)textBlock);
			global::Avalonia.Controls.TextBlock textBlock3 = textBlock2;
			global::Avalonia.Controls.TextBlock textBlock4 = textBlock3;
			xamlIlContext.PushParent(textBlock4);
			global::Avalonia.Controls.TextBlock textBlock5 = textBlock4;
			global::Avalonia.Controls.TextBlock textBlock6 = textBlock4;
			global::Avalonia.StyledProperty<string> textProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.knd(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
			global::Avalonia.Data.CompiledBinding value = compiledBindingExtension.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)textBlock6).Bind((global::Avalonia.AvaloniaProperty)(object)textProperty, (global::Avalonia.Data.BindingBase)value);
			// The label's fixed opacity of 0.8 makes it a little fainter than the ComboBox below
			// it.
			textBlock5.Opacity = 0.8;
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)textBlock).EndInit();
			global::Avalonia.Controls.Controls children2 = ((global::Avalonia.Controls.Panel)stackPanel2).Children;
			global::Avalonia.Controls.ComboBox comboBox = new global::Avalonia.Controls.ComboBox();
			global::Avalonia.Controls.ComboBox comboBox2 = comboBox;
			((global::System.ComponentModel.ISupportInitialize)comboBox).BeginInit();
			((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)children2).Add((global::Avalonia.Controls.Control)comboBox);
			global::Avalonia.Controls.ComboBox comboBox3 = comboBox2;
			global::Avalonia.Controls.ComboBox comboBox4 = comboBox3;
			xamlIlContext.PushParent(comboBox4);
			global::Avalonia.Controls.ComboBox comboBox5 = comboBox4;
			global::Avalonia.Controls.ComboBox comboBox6 = comboBox4;
			// ItemsSource is bound to the collection returned by knf. When a new collection is
			// assigned to that property, the ComboBox's items change with it.
			global::Avalonia.StyledProperty<global::System.Collections.IEnumerable> itemsSourceProperty = global::Avalonia.Controls.ItemsControl.ItemsSourceProperty;
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.knf(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.ItemsControl.ItemsSourceProperty;
			global::Avalonia.Data.CompiledBinding value2 = compiledBindingExtension2.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			((global::Avalonia.AvaloniaObject)comboBox6).Bind((global::Avalonia.AvaloniaProperty)(object)itemsSourceProperty, (global::Avalonia.Data.BindingBase)value2);
			global::Avalonia.Controls.ComboBox comboBox7 = comboBox5;
			// SelectedItem is a direct property, not a styled one, so its target is cast to the
			// DirectProperty type before ProvideValue. The resulting binding is passed to leg with
			// the ComboBox instead of going through Bind.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.kni(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = (global::Avalonia.DirectProperty<global::Avalonia.Controls.Primitives.SelectingItemsControl, object>)global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty;
			global::Avalonia.Data.CompiledBinding value3 = compiledBindingExtension3.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			global::CompiledAvaloniaXaml.XamlDynamicSetters.leg(comboBox7, value3);
			global::Avalonia.Controls.ComboBox comboBox8 = comboBox5;
			// The binding for the property returned by isp is not bound to the ComboBox. It is
			// stored as DisplayMemberBinding, so it is evaluated against each item in ItemsSource
			// to produce that item's display text.
			global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension compiledBindingExtension4 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.isp(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
			xamlIlContext.ProvideTargetProperty = global::Avalonia.Controls.ItemsControl.DisplayMemberBindingProperty;
			global::Avalonia.Data.CompiledBinding value4 = compiledBindingExtension4.ProvideValue(xamlIlContext);
			xamlIlContext.ProvideTargetProperty = null;
			comboBox8.DisplayMemberBinding = value4;
			// Stretch makes the ComboBox fill the width of the StackPanel instead of sizing itself
			// to the selected item.
			comboBox5.HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch;
			xamlIlContext.PopParent();
			((global::System.ComponentModel.ISupportInitialize)comboBox).EndInit();
			// This final pop removes the StackPanel that was pushed at the start, so the parent
			// stack is empty again before EndInit.
			xamlIlContext.PopParent();
			isupportInitialize2.EndInit();
			return stackPanel;
		}
	}
}
