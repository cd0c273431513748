/*
 * Holds a registry hive, a key path and a value name together as one mutable object; the
 * constructor fills all three through the setters, and no registry access happens here.
 */
using Microsoft.Win32;
using System.Windows.Forms;

internal sealed class RegistryTarget
{      
    private RegistryHive hive;
    private string keyName;
    private string valueName;
    internal RegistryTarget(RegistryHive hive, string keyName, string valueName)
    {
        SetHive(hive);
        SetKeyName(keyName);
        SetValueName(valueName);
    }
    public RegistryHive GetHive()
    {
        return hive;
    }
    public void SetHive(RegistryHive hive)
    {
        this.hive = hive;
    }
    public string GetKeyName()
    {
        return keyName;
    }
    public void SetKeyName(string keyName)
    {
        this.keyName = keyName;
    }
    public string GetValueName()
    {
        return valueName;
    }
    public void SetValueName(string valueName)
    {
        this.valueName = valueName;
    }
}
