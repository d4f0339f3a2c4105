/*
 * Checks that reading GameController.Instance creates a single controller and keeps returning it,
 * and that a second controller added later destroys itself within one step.
 */
using UnityEngine;
using Xunit;

public class GameControllerTests : EngineTest
{
    [Fact]
    public void InstanceIsMadeWhenMissingAndASecondControllerRemovesItself()
    {
        GameController instance = GameController.Instance;
        Assert.NotNull(instance);
        Assert.Same(instance, GameController.Instance);

        GameController second = new GameObject("Second").AddComponent<GameController>();
        Assert.True(second != null);
        Host.Step();
        Assert.True(second == null);
        Assert.True(instance != null);
        Assert.Same(instance, GameController.Instance);
    }
}
