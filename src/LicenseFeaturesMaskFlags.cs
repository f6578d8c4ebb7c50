namespace ActivationTool {
  /// <summary>
  /// This enum represents the giant list of all bitmask values that the server can control
  /// through the License Features Mask (LFM) integer.
  /// </summary>
  internal enum LicenseFeaturesMaskFlags
  {
    /// <summary>
    /// Each flag is a separate bit, so flags combine with bitwise OR and are tested with AND
    /// against the mask.
    /// </summary>
    CommunityUsersAsRestrictedUsers = 1,
    CombineQuickFieldsBlocks        = 2,
  }
}
