/// <summary>
/// Lists product kinds, numbered implicitly from zero, so Client is 0 and Unknown is 12.
/// </summary>
public enum ObnevioProduct
{
  Client,
  Plus,
  WebLink,
  Snapshot,
  ImportAgent,
  QuickFields,
  WebAccess,
  AgendaManager,
  SDK,
  Workflow,
  Server,
  ScanConnect,
  Unknown,
}
