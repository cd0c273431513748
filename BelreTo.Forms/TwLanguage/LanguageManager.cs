/*
 * Localises forms and static string classes for the culture named by the Language value under an
 * HKCU key. TranslateControls re-applies the type's designer resources to the form and then,
 * recursively, to each nested control by its Name. TranslateConstantClass overwrites public static
 * string fields with same-named resource strings. With no key, no value or an unknown culture
 * name, both return without change.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BelreTo.TwLanguage
{
  public static class LanguageManager
  {
    /// <summary>
    /// Applies the form's localised resources for the culture named by HKCU\registryId "Language".
    /// </summary>
    public static void TranslateControls(Control form, string registryId)
    {
      CultureInfo culture = GetCulture(registryId);
      if (culture == null)
        return;
      try
      {
        ComponentResourceManager resources = new ComponentResourceManager(form.GetType());
        // "$this" is the designer's resource key for the form itself.
        resources.ApplyResources(form, "$this", culture);
        ApplyResources(resources, form.Controls, culture);
      }
      catch (MissingManifestResourceException)
      {
      }
    }

    public static void TranslateConstantClass(Type t, string registryId)
    {
      CultureInfo culture = GetCulture(registryId);
      if (culture == null)
        return;
      ResourceManager resources = new ResourceManager(t);
      foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.Static))
      {
        // IsLiteral marks const fields, which reflection cannot set, so they are skipped along
        // with non-strings.
        if (field.FieldType != typeof(string) || field.IsLiteral)
          continue;
        try
        {
          string value = resources.GetString(field.Name, culture);
          // A key absent from the resources gives null, so that field keeps its current text.
          if (value != null)
            field.SetValue(null, value);
        }
        catch (MissingManifestResourceException)
        {
          // The resource set is missing for every field alike, so the loop ends instead of failing
          // once per field.
          return;
        }
      }
    }

    private static void ApplyResources(ComponentResourceManager resources, Control.ControlCollection controls, CultureInfo culture)
    {
      foreach (Control control in controls)
      {
        resources.ApplyResources(control, control.Name, culture);
        ApplyResources(resources, control.Controls, culture);
      }
    }

    private static CultureInfo GetCulture(string registryId)
    {
      if (string.IsNullOrEmpty(registryId))
        return null;
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryId))
      {
        string name = key?.GetValue("Language") as string;
        if (string.IsNullOrEmpty(name))
          return null;
        try
        {
          return CultureInfo.GetCultureInfo(name);
        }
        catch (CultureNotFoundException)
        {
          return null;
        }
      }
    }
  }
}
