/*
 * Models one license from a gateway reply, deserialized by Newtonsoft.Json from lowercase keys.
 * ActionMask is a bit field that the Action-named bool properties decode one bit at a time.
 */
using System;
using Newtonsoft.Json;

// Ignore Spelling: itemid

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public class JsonLicense
{
    [JsonProperty("id")]
    public uint Id { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("itemid")]
    public string ItemId { get; set; }
    [JsonProperty("actionmask")]
    public uint ActionMask { get; set; }
    /// <summary>
    /// This is an array, so one license can list several container type ids.
    /// </summary>
    [JsonProperty("cmcontainertypeids")]
    public uint[] CmContainerTypeIds { get; set; }
    [JsonProperty("cmcontainer")]
    public string CmContainer { get; set; }
    /// <summary>
    /// Nullable, so a null or missing value stays null instead of becoming 0.
    /// </summary>
    [JsonProperty("activationdate")]
    public uint? ActivationDate { get; set; }
    [JsonProperty("replacedlicenseid")]
    public uint? ReplacedLicenseId { get; set; }
    [JsonProperty("itemcomment")]
    public string ItemComment { get; set; }

    /// <summary>
    /// Each member is a distinct single bit, so one mask can combine several. For example, 0x49 is
    /// Activate, Confirm and AutoUpdate.
    /// </summary>
    public enum Action
    {
        Activate = 0x01,
        Deactivate = 0x02,
        Reactivate = 0x04,
        Confirm = 0x08,
        SplitLicenses = 0x10,
        SplitUnits = 0x20,
        AutoUpdate = 0x40,
        Withdraw = 0x80,
        ToBeReplaced = 0x100,
        Replace = 0x200,
        RequirementNeeded = 0x400,
        Renew = 0x800
    }

    /// <summary>
    /// Requires every bit of action to be set; each Action here is one bit. With ActionMask 0x49,
    /// Confirm gives 0x49 &amp; 0x08 = 0x08, which is true, and Deactivate gives 0x49 &amp; 0x02 =
    /// 0, which is false.
    /// </summary>
    private bool IsActionPossible(Action action)
    {
        return (this.ActionMask & (uint)action) == (uint)action;
    }
    /// <summary>
    /// These get-only properties carry no JsonProperty. Newtonsoft.Json writes them under their C#
    /// names when serializing and cannot set them when reading.
    /// </summary>
    public bool ActionActivate { get  {  return IsActionPossible(Action.Activate); } }
    public bool ActionDeactivate { get  {  return IsActionPossible(Action.Deactivate); } }
    public bool ActionReactivate { get {  return IsActionPossible(Action.Reactivate); } }
    public bool ActionConfirm { get  {  return IsActionPossible(Action.Confirm); } }
    public bool ActionSplitLicenses { get {  return IsActionPossible(Action.SplitLicenses); } }
    public bool ActionSplitUnits { get  {  return IsActionPossible(Action.SplitUnits); } }
    public bool ActionAutoUpdate { get  {  return IsActionPossible(Action.AutoUpdate); } }
    public bool ActionWithdraw { get  {  return IsActionPossible(Action.Withdraw); } }
    public bool ActionToBeReplaced { get  {  return IsActionPossible(Action.ToBeReplaced); } }
    public bool ActionReplace { get  {  return IsActionPossible(Action.Replace); } }
    public bool ActionRequirementNeeded { get  {  return IsActionPossible(Action.RequirementNeeded); } }
    public bool ActionRenew { get  {  return IsActionPossible(Action.Renew); } }
}
