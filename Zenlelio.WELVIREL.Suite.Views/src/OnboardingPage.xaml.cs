/*
 * Page control for one onboarding step that exposes header, text, image and back and next button
 * content and visibility as dependency properties, so its XAML template and callers can bind to
 * them. Each CLR property is a thin wrapper over GetValue and SetValue of its registered property.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.Suite.Views;

[ExcludeFromCodeCoverage]
public partial class OnboardingPage
{
    /// <summary>
    /// Gets or sets the back button content.
    /// </summary>
    public object BackButtonContent
    {
        // XAML bindings and styles set the dependency property directly without going through this
        // wrapper, so logic added to the getter or setter would be bypassed.
        get => GetValue( BackButtonContentProperty );
        set => SetValue( BackButtonContentProperty, value );
    }

    /// <summary>
    /// Gets or sets the back button visibility.
    /// </summary>
    public Visibility BackButtonVisibility
    {
        // The cast always has a Visibility to unbox because the registration supplies Visible as
        // the default.
        get => ( Visibility ) GetValue( BackButtonVisibilityProperty );
        set => SetValue( BackButtonVisibilityProperty, value );
    }

    /// <summary>
    /// Gets or sets the header.
    /// </summary> 
    public string Header
    {
        // Returns null until a value is set, since the registration gives no default.
        get => ( string ) GetValue( HeaderProperty );
        set => SetValue( HeaderProperty, value );
    }

    /// <summary>
    /// Gets or sets the imagesource.
    /// </summary> 
    public ImageSource ImageSource
    {
        get => ( ImageSource ) GetValue( ImageSourceProperty );
        set => SetValue( ImageSourceProperty, value );
    }

    /// <summary>
    /// Gets or sets the next button content.
    /// </summary>
    public object NextButtonContent
    {
        get => GetValue( NextButtonContentProperty );
        set => SetValue( NextButtonContentProperty, value );
    }

    /// <summary>
    /// Gets or sets the next button visibility.
    /// </summary>
    public Visibility NextButtonVisibility
    {
        get => ( Visibility ) GetValue( NextButtonVisibilityProperty );
        set => SetValue( NextButtonVisibilityProperty, value );
    }

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    public string Text
    {
        get => ( string ) GetValue( TextProperty );
        set => SetValue( TextProperty, value );
    }

    /// <summary>
    /// Empty PropertyMetadata leaves the default null, so the back button shows no content until
    /// some is assigned.
    /// </summary>
    public static readonly DependencyProperty BackButtonContentProperty = DependencyProperty.Register(nameof(BackButtonContent), typeof( object ), typeof( OnboardingPage ), new PropertyMetadata() );

    /// <summary>
    /// Defaults to Visible, so the back button shows unless a caller hides it.
    /// </summary>
    public static readonly DependencyProperty BackButtonVisibilityProperty = DependencyProperty.Register(nameof(BackButtonVisibility), typeof( Visibility ), typeof( OnboardingPage ), new PropertyMetadata( Visibility.Visible ) );

    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(OnboardingPage), new PropertyMetadata());
    
    /// <summary>
    /// Null by default, so a page without an image shows none.
    /// </summary>
    public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(OnboardingPage), new PropertyMetadata());

    public static readonly DependencyProperty NextButtonContentProperty = DependencyProperty.Register(nameof(NextButtonContent), typeof( object ), typeof( OnboardingPage ), new PropertyMetadata() );

    /// <summary>
    /// Defaults to Visible, like the back button.
    /// </summary>
    public static readonly DependencyProperty NextButtonVisibilityProperty = DependencyProperty.Register(nameof(NextButtonVisibility), typeof( Visibility ), typeof( OnboardingPage ), new PropertyMetadata( Visibility.Visible ) );

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(OnboardingPage), new PropertyMetadata());

    #region Constructors

    public OnboardingPage()
    {
        InitializeComponent();
    }

    #endregion
}
