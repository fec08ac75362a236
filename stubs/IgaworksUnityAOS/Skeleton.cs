// Stand-in for the IGAWorks analytics SDK (records nothing): declaration skeleton (issue 6).
namespace IgaworksUnityAOS { internal class PendingMarker { } }
