using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scripts that Just2D does not hold, run on the engine stand-in in a few objects made here, beside
// the running scene.
public class ComponentTests
{
    /// <summary>
    /// The object is parented with worldPositionStays false, and then localPosition is set, so the
    /// position is relative to the parent. The GameObject exists, and is registered as a root,
    /// before the component is added.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null, Vector3 position = new Vector3()) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds the corners (0,0,0), (100,0,0), (100,0,100) and (0,0,100) as four SplineNode children
    /// of one Track object, in that order, so sibling order follows the square. Only the first node
    /// is handed to the SplineMovement. The mover is a bare object outside the track.
    /// </summary>
    static SplineMovement Track()
    {
        Run.Start();
        GameObject track = new GameObject("Track");
        Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 0, 100), new Vector3(0, 0, 100) };
        SplineMovement movement = Make<SplineMovement>("Spline");
        for (int i = 0; i < corners.Length; i++)
        {
            SplineNode node = Make<SplineNode>("node" + i, track, corners[i]);
            if (i == 0) movement.m_firstNode = node;
        }
        movement.m_movingTransform = new GameObject("Mover").transform;
        Engine.Frame();
        return movement;
    }

    [Fact]
    public void SplineMovementFollowsTheSongAlongTheRingOfNodes()
    {
        SplineMovement movement = Track();
        Transform track = movement.m_firstNode.transform.parent;
        // After the start-up frame, the first node's object is inactive, the last node's successor
        // is the first, and the path holds all four nodes, so the nodes form a closed ring.
        Assert.False(track.GetChild(0).gameObject.activeSelf);
        Assert.Same(movement.m_firstNode, track.GetChild(3).GetComponent<SplineNode>().NextNode());
        Assert.Equal(4, movement.GetSplinePath().GetSize());

        Engine.RunSeconds(1);
        Sequencer seq = Singleton<ConfigData>.Get().m_sequencer;
        // One simulated second later, the travelled distance equals the sequencer's game time
        // times 30, to three decimal places.
        Assert.Equal(seq.m_fGameTime * 30, movement.GetMeters(), 3);
        Vector3 position = movement.m_movingTransform.position;
        Quaternion q = new Quaternion();
        Vector3 ahead = new Vector3();
        int index = 0;
        float progress = 0;
        // Asks for the track frame one metre ahead and checks that the mover faces it within 10
        // degrees.
        movement.GetTrackMatrix(movement.GetMeters() + 1, ref q, ref ahead, ref index, ref progress);
        Assert.True(Vector3.Angle(movement.m_movingTransform.rotation * Vector3.forward, ahead - position) < 10);

        Singleton<ConfigData>.Get().m_sequencer = null;
        float meters = movement.GetMeters();
        Engine.Frame();
        // With no sequencer for one frame, the distance grows by a fixed 0.5. The sequencer is put
        // back before the assert, so a failure cannot leave it null for later tests.
        Singleton<ConfigData>.Get().m_sequencer = seq;
        Assert.Equal(meters + 0.5f, movement.GetMeters(), 3);

        SplineNode node = track.GetChild(1).GetComponent<SplineNode>();
        node.Rebuild();
        Mesh mesh = node.GetComponent<MeshFilter>().sharedMesh;
        // 480 indices make 160 triangles over 80 vertices, and vertices 0 and 4 must lie more than
        // one unit apart.
        Assert.Equal(80, mesh.vertices.Length);
        Assert.Equal(480, mesh.triangles.Length);
        Assert.True((mesh.vertices[4] - mesh.vertices[0]).magnitude > 1);
    }

    [Fact]
    public void GuideRailSegmentsJoinEndToStart()
    {
        SplineMovement movement = Track();
        SplineGuide guide = Make<SplineGuide>("Guide");
        guide.Rebuild();
        Vector3[] vertices = guide.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(160, vertices.Length);
        // The 160 vertices come in blocks of 8. At each of the 19 joins, the last four vertices of
        // one block equal the first four of the next; for example, i = 0 compares vertices 8–11
        // with 4–7. Vector3 == allows about 1e-5 of drift.
        for (int i = 0; i < 19; i++)
            for (int c = 0; c < 4; c++)
                Assert.Equal(vertices[(i + 1) * 8 + c], vertices[i * 8 + 4 + c]);
        Assert.True((vertices[4] - vertices[0]).magnitude > 1);
    }

    [Fact]
    public void MenuPathStripStartsAtTheFirstButton()
    {
        Run.Start();
        Mesh mesh = Engine.Find("MenuPath").GetComponent<MeshFilter>().sharedMesh;
        // The triangles hold three indices per vertex, and the first vertex pair is centred on
        // button1 and is 20 units wide.
        Assert.Equal(mesh.vertices.Length * 3, mesh.triangles.Length);
        Assert.Equal(Engine.Find("button1").transform.localPosition, (mesh.vertices[0] + mesh.vertices[1]) / 2);
        Assert.Equal(20, (mesh.vertices[0] - mesh.vertices[1]).magnitude, 3);
    }

    [Fact]
    public void DrawLineStretchesAndTurnsTheGuiMatrixThenRestoresIt()
    {
        Vector2 a = new Vector2(10, 10), b = new Vector2(110, 60);
        Drawing.DrawLine(a, b, new Color(1, 0, 0), 2);
        // From a to b is (100, 50). Under the matrix DrawTexture saw, the point one unit right and
        // half a unit down of a must land within 2 units of b, so the line's texture is stretched
        // and turned onto the segment.
        Assert.True((GUI.drawnMatrix.MultiplyPoint(new Vector3(a.x + 1, a.y + 0.5f, 0)) - (Vector3)b).magnitude < 2);
        // After drawing, the first row of GUI.matrix is the identity's again, and the green
        // channel of GUI.color is back to 1 even though the line was red.
        Assert.Equal(1f, GUI.matrix[0, 0]);
        Assert.Equal(0f, GUI.matrix[0, 1]);
        Assert.Equal(1f, GUI.color.g);
        // The overload with default colour and width works in the reverse direction too.
        Drawing.DrawLine(b, a);
        Assert.True((GUI.drawnMatrix.MultiplyPoint(new Vector3(b.x + 1, b.y + 0.5f, 0)) - (Vector3)a).magnitude < 2);
    }

    [Fact]
    public void NotClickedHereReactsToAReleaseElsewhereOnly()
    {
        Run.Start();
        NotClickedHere target = Make<NotClickedHere>("Target");
        int invoked = 0;
        ((UnityEngine.Events.UnityEvent)typeof(NotClickedHere).GetField("m_OnNotClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target)).AddListener(() => invoked++);
        // A press on the target itself fires nothing; a press on no object fires the event once
        // within two frames.
        Engine.PressObject(target.gameObject);
        Engine.Frame();
        Assert.Equal(0, invoked);
        Engine.PressObject(null);
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(1, invoked);
    }

    [Fact]
    public void StarsBarTestMoverAndTestScriptDoTheirWork()
    {
        Run.Start();
        StarsBar bar = Make<StarsBar>("Bar");
        bar.m_bar2 = Make<Image>("bar2", bar.gameObject);
        bar.m_bar3 = Make<Image>("bar3", bar.gameObject);
        // SetValues fills bar2 from its second argument and bar3 from its first.
        bar.SetValues(0.25f, 0.75f);
        Assert.Equal(0.75f, bar.m_bar2.fillAmount);
        Assert.Equal(0.25f, bar.m_bar3.fillAmount);

        TestMovingObj mover = Make<TestMovingObj>("Mover");
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        // The testScript log is caught from Console.Error. The writer is restored in finally, so a
        // failing frame cannot leave later tests writing into the StringWriter.
        Console.SetError(log);
        try
        {
            Make<testScript>("Logger");
            Engine.Frame();
            Engine.Frame();
        }
        finally { Console.SetError(error); }
        // After two frames the mover is 200 units from the origin, and the log holds start and
        // then update on adjacent lines. Carriage returns are stripped so the check holds under
        // either line-ending convention.
        Assert.Equal(200, mover.transform.position.magnitude, 2);
        Assert.Contains("start\nupdate\n", log.ToString().Replace("\r", ""));
    }
}
