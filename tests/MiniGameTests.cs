/*
 * Checks the MiniGame scene's physics rules by driving input and trigger messages through the test
 * harness and reading the results back. The constructor loads the scene before each test. The
 * gravity test runs its three checks in order, because each one keeps the input state set by the
 * one before. Vectors are compared as formatted text, not as exact floats.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MiniGameTests : GameTest
{
    public MiniGameTests()
    {
        // The scene load finishes on a later frame, so frames are advanced before any test looks
        // up live components.
        SceneManager.LoadScene("MiniGame");
        Player.Frames(2);
    }

    /// <summary>
    /// Builds a tagged body with a collider and a starting velocity, so trigger messages can be
    /// sent to other components with it.
    /// </summary>
    static Rigidbody Body(string tag, Vector3 position, Vector3 velocity)
    {
        var body = new GameObject("body") { tag = tag };
        body.transform.position = position;
        body.AddComponent<Collider>();
        body.AddComponent<Rigidbody>().velocity = velocity;
        return body.GetComponent<Rigidbody>();
    }

    [Fact]
    public void GravityFollowsKeysOrTiltAtItsScaledStrength()
    {
        Run("axis Horizontal 1");
        // After "key z", the z sign flips and scale 2 doubles each component from 6.937 to 13.874.
        Assert.Equal(new Vector3(6.937f, 0f, -6.937f).ToString(), Physics.gravity.ToString());
        Run("key z");
        Live<BoxMove>().gravityScale = 2f;
        Player.Frames(1);
        Assert.Equal(new Vector3(13.874f, 0f, 13.874f).ToString(), Physics.gravity.ToString());

        // On mobile, gravity follows tilt instead of keys, still at the doubled scale.
        Application.isMobilePlatform = true;
        Input.acceleration = new Vector3(0f, -0.5f, 0f);
        Player.Frames(1);
        Assert.Equal(new Vector3(0f, -19.62f, 0f).ToString(), Physics.gravity.ToString());
    }

    [Fact]
    public void SpotLightsHoldTaggedBodiesAndPushOthersOut()
    {
        var spot = Live<SpotLights>();
        var pet = Body("Player", new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f));
        var stone = Body("Untagged", new Vector3(1f, 0f, 0f), Vector3.zero);

        // An untagged body entering does not count as held; only the "Player"-tagged one does.
        Engine.Send(spot, "OnTriggerEnter", stone.GetComponent<Collider>());
        Assert.False(spot.IsHolding());
        Engine.Send(spot, "OnTriggerEnter", pet.GetComponent<Collider>());
        Assert.True(spot.IsHolding());
        Engine.Send(spot, "OnTriggerStay", pet.GetComponent<Collider>());
        Engine.Send(spot, "OnTriggerStay", stone.GetComponent<Collider>());
        // The held body's velocity is halved from 1 to 0.5 on x. The untagged body starts at rest
        // and is pushed to 1.6 along +x.
        Assert.Equal(new Vector3(0.5f, 0f, 0f).ToString(), pet.velocity.ToString());
        Assert.Equal(new Vector3(1.6f, 0f, 0f).ToString(), stone.velocity.ToString());
        // Holding depends only on the tagged body, so the untagged one leaving changes nothing.
        Engine.Send(spot, "OnTriggerExit", stone.GetComponent<Collider>());
        Assert.True(spot.IsHolding());
        Engine.Send(spot, "OnTriggerExit", pet.GetComponent<Collider>());
        Assert.False(spot.IsHolding());
    }

    [Fact]
    public void PanelIsFlattened()
    {
        Assert.Equal(new Vector3(1f, 1f, 0f), Live<PanelController>().transform.localScale);
    }
}
