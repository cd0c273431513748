/*
 * Non-visual component with two plain settable properties and no behaviour.
 */
using System.ComponentModel;

namespace BelreTo.Controls
{
  public class TwLanguageComponent : Component
  {
    public string RegistryId { get; set; }
    public string[] TranslationStringsTypes { get; set; }
  }
}
