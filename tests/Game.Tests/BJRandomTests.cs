using Xunit;

public class BJRandomTests
{
    // The sequence that java.util.Random gives for the same seed, which BJRandom follows so that every
    // client of a battle draws the same numbers.
    [Fact]
    public void SeedGivesJavasSequence()
    {
        var random = new BJRandom(12345);
        var drawn = new int[5];
        for (int i = 0; i < drawn.Length; i++)
            drawn[i] = random.NextInt(100);

        Assert.Equal(new[] { 51, 80, 41, 28, 55 }, drawn);
        // These values hold only in this order of draws, since each call moves the sequence on.
        Assert.Equal(2, random.NextInt(64));
        Assert.Equal(0.32647575623792624, random.NextDouble(), 15);
        Assert.Equal(1, random.GetRandNum());
        // A bound of zero is refused, as java.util.Random's nextInt refuses it.
        Assert.Throws<System.ArgumentException>(() => random.NextInt(0));
    }
}
