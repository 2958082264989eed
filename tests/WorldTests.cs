/*
 * Checks the moving world of the Day1 scene: the sun's angle, colour and ambient light over the
 * day cycle, a lamp that lights at night, and a train whose locomotive and two carriages run round
 * a closed track. Arrow keys change the train's speed, and a teleport seats the player on a
 * carriage. Along turns world coordinates into a distance round the track, and Gap wraps
 * differences round the 60 m loop so the checks hold across the seam. Each test acts through the
 * Play harness and compares Screen lines or component fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void SunTurnsAndChangesColourOverTheDayAndStartsOver()
    {
        // After 14 s the sun sits at the pose this test reads as a quarter of the day; later the
        // test jumps straight to noon with SetTime 0.5.
        Play play = Play.Day1("wait 14");
        string quarter = play.Screen();
        Assert.Contains("ambient RGBA(0.300, 0.400, 0.650, 1.000)", quarter);
        Assert.Contains("Directional Light  light 0.7 RGBA(1.000, 0.750, 0.600, 1.000)  at (0.00, 0.00, 0.00) facing (-0.35, -0.71, 0.61)", quarter);

        string noon = play.Says("send Sky SetTime 0.5", "screen");
        Assert.Contains("ambient RGBA(0.500, 0.700, 1.000, 1.000)", noon);
        Assert.Contains("Directional Light  light 1.2 RGBA(1.000, 1.000, 1.000, 1.000)  at (0.00, 0.00, 0.00) facing (0.00, -1.00, 0.00)", noon);

        // From noon, 45 s of running must reach the same phase as the first reading, so the header
        // line and the sun line are compared verbatim.
        string nextQuarter = play.Says("wait 45", "screen");
        Assert.Equal(Line(quarter, "=="), Line(nextQuarter, "=="));
        Assert.Equal(Line(quarter, "Directional Light"), Line(nextQuarter, "Directional Light"));
    }

    [Fact]
    public void LampLightsAtNightAndGoesOutByDay()
    {
        Play play = Play.Day1();
        string start = play.Screen();
        Assert.Contains("  Light  light 0 RGBA(1.000, 0.920, 0.016, 1.000)  at", start);
        Assert.Contains("  Bulb  material Bulb_Day", start);

        string night = play.Says("send Lamp SetLightState true", "screen");
        Assert.Contains("  Light  light 2 RGBA(1.000, 0.920, 0.016, 1.000)  at", night);
        Assert.Contains("  Bulb  material Bulb_Night", night);

        string day = play.Says("send Lamp SetLightState false", "screen");
        // By day the light reports off with intensity 0, while its colour stays the same.
        Assert.Contains("  Light  light 0 RGBA(1.000, 0.920, 0.016, 1.000) off", day);
        Assert.Contains("  Bulb  material Bulb_Day", day);

        PointLightController lamp = Play.Get<PointLightController>("Lamp");
        // SetupLight takes range and then intensity: the range of 6 reads back at once, but the
        // intensity of 3 shows only after switching to night.
        lamp.SetupLight(6f, 3f);
        Assert.Equal(6f, lamp.pointLight.range);
        Assert.Contains("  Light  light 3 RGBA(1.000, 0.920, 0.016, 1.000)  at", play.Says("send Lamp SetLightState true", "screen"));
    }

    [Fact]
    public void TrainRunsRoundWithCarriagesBehindAndArrowsChangeItsSpeed()
    {
        // The locomotive starts at 3 m and runs at 3 m/s, so after 3 s it is at 12 m on the edge
        // heading +x, and after 10 more seconds at 42 m on the far edge heading -x.
        Play play = Play.Day1("wait 3");
        Assert.InRange(Along("Locomotive"), 11.9f, 12.1f);
        CarriagesFollow();
        Assert.True(Dot(Find("Carriage2").forward, new Vector3(1f, 0f, 0f)) > 0.95f);

        play.Do("wait 10");
        Assert.InRange(Along("Locomotive"), 41.9f, 42.1f);
        CarriagesFollow();
        Assert.True(Dot(Find("Carriage2").forward, new Vector3(-1f, 0f, 0f)) > 0.95f);

        SimpleLocomotive locomotive = Play.Get<SimpleLocomotive>("Locomotive");
        // The up arrow adds 1 m/s per second (3 to 5 in 2 s) and caps at 10; the down arrow floors
        // at 0.1, which moves the train 0.1 m in a second.
        play.Do("hold UpArrow 2");
        Assert.InRange(locomotive.speed, 4.95f, 5.05f);
        play.Do("hold UpArrow 20");
        Assert.Equal(10f, locomotive.speed);
        play.Do("hold DownArrow 20");
        Assert.Equal(0.1f, locomotive.speed);
        float before = locomotive.GetCurrentTrackPosition();
        play.Do("wait 1");
        Assert.InRange(locomotive.GetCurrentTrackPosition() - before, 0.09f, 0.11f);
    }

    [Fact]
    public void TeleportSeatsThePlayerOnTheCarriage()
    {
        Play play = Play.Day1();
        Transform rabbit = Find("Rabbit1");
        Vector3 standing = rabbit.position;
        // A collider that is not the player's must leave Rabbit1 unparented and where it stood.
        Find("Teleport").gameObject.SendMessage("OnTriggerEnter", rabbit.GetComponent<Collider>());
        Assert.Null(rabbit.parent);
        Assert.Equal(standing, rabbit.position);

        Assert.Contains("Телепортирован игрок: Player", play.Says("enter Teleport"));
        Transform player = Find("Player");
        Assert.Same(Find("Carriage1"), player.parent);
        Assert.True(Vector3.Distance(Find("Seat").position, player.position) < 0.01f);

        Vector3 boarded = player.position;
        // Two seconds at 3 m/s carry the seat more than 4 m, and the player must still sit on it
        // as a child of Carriage1.
        play.Do("wait 2");
        Assert.True(Vector3.Distance(boarded, player.position) > 4f);
        Assert.True(Vector3.Distance(Find("Seat").position, player.position) < 0.01f);
    }

    [Fact]
    public void LocomotiveAndFollowerWrapRoundTheEndOfTheLoop()
    {
        Play play = Play.Day1();
        SimpleLocomotive locomotive = Play.Get<SimpleLocomotive>("Locomotive");
        float last = locomotive.GetCurrentTrackPosition();
        int wraps = 0;
        // 3100 frames of 0.02 s make 62 s, or 186 m at 3 m/s. From the 3 m start that is 189 m:
        // three wraps, ending at 9 m. Each frame should advance about 0.06 m, and a drop in
        // position marks a wrap from near 60 to near 0.
        for (int frame = 0; frame < 3100; frame++)
        {
            play.Do("wait 0.02");
            float now = locomotive.GetCurrentTrackPosition();
            if (now < last)
            {
                wraps++;
                Assert.True(last > 59.9f && now < 0.1f, $"wrapped from {last} to {now}");
            }
            else
            {
                Assert.InRange(now - last, 0.05f, 0.07f);
            }
            Assert.InRange(Gap(Along("Locomotive"), Along("Carriage1")), 3.4f, 4.6f);
            last = now;
        }
        Assert.Equal(3, wraps);
        Assert.InRange(Along("Locomotive"), 8.9f, 9.1f);
    }

    static Transform Find(string name)
    {
        return GameObject.Find(name).transform;
    }

    // How far along the track (the 60 m rectangle from (-10, 0, 20)) the object stands.
    static float Along(string name)
    {
        Vector3 p = Find(name).position;
        // The edges run in order: z=20 gives 0–20, x=10 gives 20–30, z=30 gives 30–50, and the
        // x=-10 edge gives 50–60. For example, (10, 0, 20) matches the first branch and gives 20.
        if (Mathf.Abs(p.z - 20f) < 0.01f) return p.x + 10f;
        if (Mathf.Abs(p.x - 10f) < 0.01f) return p.z;
        if (Mathf.Abs(p.z - 30f) < 0.01f) return 40f - p.x;
        return 80f - p.z;
    }

    static float Gap(float ahead, float behind)
    {
        // Adding 60 before the second modulo keeps the result between 0 and 60 when the follower
        // is across the seam: ahead 1 and behind 57 gives -56, then 4.
        return ((ahead - behind) % 60f + 60f) % 60f;
    }

    static float Dot(Vector3 a, Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    static void CarriagesFollow()
    {
        Transform first = Find("Carriage1");
        Transform second = Find("Carriage2");
        Assert.InRange(Gap(Along("Locomotive"), Along("Carriage1")), 3.4f, 4.6f);
        // The second carriage is measured along the first carriage's facing rather than along the
        // track, 3.5–5.5 m behind, and both carriages must face nearly the same way.
        Assert.InRange(Dot(first.position - second.position, first.forward), 3.5f, 5.5f);
        Assert.True(Dot(first.forward, second.forward) > 0.95f);
    }

    static string Line(string screen, string start)
    {
        // Takes the first line that starts with the prefix once leading spaces are trimmed; First
        // throws if no line matches.
        return screen.Split('\n').First(line => line.TrimStart().StartsWith(start));
    }
}
