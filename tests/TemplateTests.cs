using System.IO;
using Xunit;

// The tests share the one scene of the stand-in engine: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TemplateTests
{
	[Fact]
	public void TemplateEventRunsItsWholeLifecycleThroughEventManager()
	{
		Program.Run(TextWriter.Null, "start _Template");
		BaseEvent started = EventManager.SP.currentEvent;
		Assert.IsType<Event__Template>(started);
		Assert.True(started.enabled);

		Program.Execute("wait 1");
		Assert.False(started.enabled);
		Assert.Null(EventManager.SP.currentEvent);
		Assert.Null(EventManager.SP.GetComponent<BaseEvent>());
	}
}
