/*
 * Tests for CTUtilCLR's math and graphics types. The math checks cover matrix products, inverse,
 * rotation, perspective, segment crossing, the orbit camera, generated meshes and bone-palette
 * skinning. Vectors are treated as row vectors, so in a product the left matrix acts first. The
 * last test checks that the host controls and canvas make a graphics interface and pass mouse
 * events on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CTUtilCLR;
using Xunit;

public class CTUtilCLRTests
{
    /// <summary>
    /// Compares within 1e-4, since the matrices work in float.
    /// </summary>
    static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f); }
    static void Near(CtVector3D expected, CtVector3D actual)
    {
        Near(expected.X, actual.X); Near(expected.Y, actual.Y); Near(expected.Z, actual.Z);
    }

    [Fact]
    public void MatrixProductsApplyLeftFactorFirstToRowVectors()
    {
        // v * (T * S): translate first, then scale.
        CtMatrix4x4 m = CtMatrix4x4.Translate(1, 2, 3) * CtMatrix4x4.Scale(2, 2, 2);
        // (1,1,1) is translated to (2,3,4), then scaled by 2 to (4,6,8).
        Near(new CtVector3D(4, 6, 8), new CtVector3D(1, 1, 1) * m);

        CtMatrix4x4 a = CtMatrix4x4.Translate(1, 0, 0);
        // MulTo multiplies a by the scale on the right: (1,0,0) moves to (2,0,0), then scales to
        // (6,0,0).
        a.MulTo(CtMatrix4x4.Scale(3, 3, 3));
        Near(new CtVector3D(6, 0, 0), new CtVector3D(1, 0, 0) * a);

        // The origin is moved to (0,5,0), then Y is doubled to (0,10,0).
        CtMatrix4x4 b = CtMatrix4x4.UnitMatrix().TranslateFromLeft(new CtVector3D(0, 5, 0)).ScaleFromRight(1, 2, 1);
        Near(new CtVector3D(0, 10, 0), CtMatrix4x4.Mulv3xM4(CtVector3D.Zero, b));
    }

    [Fact]
    public void InverseUndoesTheMatrixAndSingularIsLeftAlone()
    {
        CtMatrix4x4 m = CtMatrix4x4.Rotate(new CtVector3D(1, 1, 0), 0.7) * CtMatrix4x4.Translate(3, -2, 5);
        CtMatrix4x4 inv = new CtMatrix4x4(m);
        // The test expects Inverse to replace the matrix in place with its inverse and to return
        // nonzero when one exists.
        Assert.NotEqual(0.0f, CtMatrix4x4.Inverse(inv));
        Near(new CtVector3D(1, 2, 3), (new CtVector3D(1, 2, 3) * m) * inv);

        CtMatrix4x4 singular = CtMatrix4x4.Scale(1, 0, 1);
        // For a matrix with a zero scale on Y, Inverse returns 0 and leaves the matrix unchanged.
        Assert.Equal(0.0f, CtMatrix4x4.Inverse(singular));
        Assert.Equal(CtMatrix4x4.Scale(1, 0, 1).GetArray(), singular.GetArray());
    }

    [Fact]
    public void RotateTurnsRightHandedAndNormalsIgnoreTranslation()
    {
        // The axis is not unit length (0,0,5); a quarter turn about +Z takes X to Y.
        CtMatrix4x4 r = CtMatrix4x4.Rotate(new CtVector3D(0, 0, 5), Math.PI / 2);
        Near(new CtVector3D(0, 1, 0), new CtVector3D(1, 0, 0) * r);
        CtMatrix4x4 rt = r * CtMatrix4x4.Translate(10, 10, 10);
        // The translation is dropped and the result normalised, so (3,0,0) comes out as (0,1,0).
        Near(new CtVector3D(0, 1, 0), CtMatrix4x4.Mulv3xM4N(new CtVector3D(3, 0, 0), rt));
    }

    [Fact]
    public void PerspectiveMapsNearAndFarPlanes()
    {
        // With a 90° field of view and aspect 2, p[5] is cot 45° = 1 and p[0] = 1/2. For a row
        // vector, z' = z·p[10] + p[14] and w = z·p[11].
        float[] p = CtMatrix4x4.Perspective(Math.PI / 2, 2.0f, 1.0f, 100.0f).GetArray();
        Near(0.5f, p[0]);
        Near(1.0f, p[5]);
        // z/w is 0 on the near plane and 1 on the far plane.
        Near(0.0f, (1.0f * p[10] + p[14]) / (1.0f * p[11]));
        Near(1.0f, (100.0f * p[10] + p[14]) / (100.0f * p[11]));
    }

    [Fact]
    public void SegmentsCrossingIsFoundAndParallelIsNot()
    {
        var a = new List<CtVector2D> { new CtVector2D(0, 0), new CtVector2D(4, 4) };
        var b = new List<CtVector2D> { new CtVector2D(0, 4), new CtVector2D(4, 0) };
        // The two diagonals of the 4×4 square cross at (2,2). Each list is one segment, so its
        // index is 0.
        Assert.True(CtVector2D.IsIntersect(a, b, out int i0, out int i1, out CtVector2D p));
        Assert.Equal(0, i0);
        Near(2.0f, p.X); Near(2.0f, p.Y);

        var c = new List<CtVector2D> { new CtVector2D(0, 1), new CtVector2D(4, 5) };
        // c runs parallel to a, one unit above it. far lies at x = 10, past a's end.
        Assert.False(CtVector2D.IsIntersect(a, c, out i0, out i1, out p));
        var far = new List<CtVector2D> { new CtVector2D(10, 0), new CtVector2D(10, 4) };
        Assert.False(CtVector2D.IsIntersect(a, far, out i0, out i1, out p));
    }

    [Fact]
    public void CameraControllerOrbitsPansZoomsAndClones()
    {
        // The eye is 10 units behind the origin on -Z, with a 45° field of view, aspect 1 and clip
        // planes 1 and 500.
        var cc = new CtCameraController(new CtVector3D(0, 0, -10), CtVector3D.Zero, new CtVector3D(0, 1, 0), Math.PI / 4, 1.0f, 1.0f, 500.0f);
        var size = new SizeF(100, 100);

        // Half a screen to the side turns the camera a quarter turn around the target.
        cc.Rotate(new Point(50, 0), new Point(0, 0), size);
        // The orbit keeps the eye 10 units from the target, and the quarter turn brings it onto
        // the Z = 0 plane.
        Near(10.0f, (cc.CameraPosition - cc.CameraTarget).Length);
        Near(0.0f, cc.CameraPosition.Z);

        // Pitching past the pole (0.6 of the view: more than a quarter turn, less than a half) is refused.
        CtVector3D before = cc.CameraPosition;
        cc.Rotate(new Point(0, 60), new Point(0, 0), size);
        Near(before, cc.CameraPosition);

        CtVector3D eyeToTarget = cc.CameraTarget - cc.CameraPosition;
        // A pan moves eye and target together, so the target leaves the origin while the
        // eye-to-target vector stays the same.
        cc.Trancelate(new Point(10, 10), new Point(0, 0), size);
        Assert.NotEqual(0.0f, cc.CameraTarget.Length);
        Near(eyeToTarget, cc.CameraTarget - cc.CameraPosition);

        // Zooming by 4 closes the distance from 10 to 6. Zooming by 100 stops at a distance of 1
        // instead of passing the target.
        cc.Zoom(4.0f);
        Near(6.0f, (cc.CameraTarget - cc.CameraPosition).Length);
        cc.Zoom(100.0f);
        Near(1.0f, (cc.CameraTarget - cc.CameraPosition).Length);

        // The clone is expected to be independent: zooming the original out by 5 leaves the clone
        // at distance 1.
        CtCameraController clone = cc.Clone();
        cc.Zoom(-5.0f);
        Near(1.0f, (clone.CameraTarget - clone.CameraPosition).Length);
        Assert.Equal(cc.FieldOfView, clone.FieldOfView);
    }

    [Fact]
    public void CameraMatrixPutsTheTargetInFrontOfTheEye()
    {
        var form = new System.Windows.Forms.Control();
        var gi = new CtGraphicsInterface(form);
        var cc = new CtCameraController(new CtVector3D(0, 0, -10), new CtVector3D(0, 0, 0), new CtVector3D(0, 1, 0), Math.PI / 4, 1.0f, 1.0f, 500.0f);
        gi.SetCameraMatrix(cc.GetCamera());
        // The view matrix puts the target 10 units ahead on +Z and keeps world -X on view -X.
        Near(new CtVector3D(0, 0, 10), CtVector3D.Zero * gi.View);
        Near(new CtVector3D(-1, 0, 10), new CtVector3D(-1, 0, 0) * gi.View);
        gi.Dispose();
    }

    [Fact]
    public void BoxAndSphereMeshesAreClosedAndRender()
    {
        // The box is 2×4×6, so every vertex lies at half-extents 1, 2 and 3. Its six sides make 12
        // triangles.
        CtMeshContainer box = CtMeshContainer.CreateBox(2, 4, 6, Color.Red, Color.Gray);
        // A box has no bone palette: updating its bones does nothing.
        box.UpdateBoneMatrices();
        var mesh = (CtBufferedVerticesMesh)box.Meshes[0];
        Assert.Equal(12, mesh.BufferedFaces.Count);
        foreach (CtVertex v in mesh.BufferedVertices)
        {
            Near(1.0f, Math.Abs(v.Position.X)); Near(2.0f, Math.Abs(v.Position.Y)); Near(3.0f, Math.Abs(v.Position.Z));
        }
        // Every face normal points out of the box, the way of its vertices' normal.
        foreach (CtBufferedFace f in mesh.BufferedFaces)
        {
            CtVector3D n = mesh.BufferedVertices[f.VertexIndex0].Normal;
            // Both normals are unit length, so a dot product of 1 means they are the same
            // direction.
            Near(1.0f, f.FaceNormal.X * n.X + f.FaceNormal.Y * n.Y + f.FaceNormal.Z * n.Z);
        }

        CtMeshContainer sphere = CtMeshContainer.CreateSphere(3, 8, 12, Color.Red, Color.Gray);
        var smesh = (CtBufferedVerticesMesh)sphere.Meshes[0];
        // A sphere of 8 rings by 12 segments is expected to have 2·8·12 triangles, all on radius
        // 3.
        Assert.Equal(2 * 8 * 12, smesh.BufferedFaces.Count);
        foreach (CtVertex v in smesh.BufferedVertices) Near(3.0f, v.Position.Length);

        var gi = new CtGraphicsInterface(new System.Windows.Forms.Control());
        gi.RenderMeshContainer(sphere);
        gi.Dispose();
    }

    [Fact]
    public void BonePaletteSkinsAVertexByItsWeights()
    {
        var root = new CtBone { Name = "Hips" };
        var child = new CtBone { Name = "Arm", Parent = root };
        root.Children.Add(child);
        var pallet = new CtMatrixPallet(new List<CtBone> { root, child });
        var container = new CtMeshContainer { MatrixPallet = pallet };
        container.RootBones.Add(root);

        // The child's transformed matrix applies its own translation, then the root's: the origin
        // goes to (5,10,0).
        root.TransformMatrix = CtMatrix4x4.Translate(0, 10, 0);
        child.TransformMatrix = CtMatrix4x4.Translate(5, 0, 0);
        container.UpdateBoneMatrices();
        Near(new CtVector3D(5, 10, 0), CtVector3D.Zero * child.TransformedMatrix);
        Assert.Same(child, pallet.GetBone("Arm"));

        var v = new CtVertex
        {
            Position = new CtVector3D(1, 0, 0),
            Normal = new CtVector3D(0, 1, 0),
            Weight = new float[] { 0.5f, 0.5f, 0, 0 },
            MatrixIndex = new int[] { 0, 1, 0, 0 },
        };
        var pos = new CtVector3D[1];
        var nrm = new CtVector3D[1];
        // The vertex is weighted half on palette entry 0 (the root) and half on entry 1 (the
        // child).
        pallet.UpdateSoftwareBlendMesh(new[] { v }, ref pos, ref nrm);
        // Half of (1,10,0) and half of (6,10,0).
        Near(new CtVector3D(3.5f, 10, 0), pos[0]);
        // Only translations are involved, so the normal is unchanged.
        Near(new CtVector3D(0, 1, 0), nrm[0]);
    }

    /// <summary>
    /// Exposes the protected mouse handlers so the test can raise them directly.
    /// </summary>
    class Host : CtWmControl
    {
        public void Down(System.Windows.Forms.MouseEventArgs e) { OnMouseDown(e); }
        public void Wheel(System.Windows.Forms.MouseEventArgs e) { OnMouseWheel(e); }
    }

    class FormHost : CtWmForm
    {
        /// <summary>
        /// The interface is made in the constructor, before the form's window exists.
        /// </summary>
        public FormHost() { CreateGraphicsInterface(); }
    }

    [Fact]
    public void HostsMakeTheirInterfaceAndPassUntakenMouseEventsOn()
    {
        var host = new Host { Size = new Size(200, 100) };
        CtGraphicsInterface gi = host.CreateGraphicsInterface();
        // An interface made before the control is created is kept.
        host.CreateControl();
        Assert.True(host.Created);
        Assert.Same(gi, host.GraphicsInterface);
        Assert.NotNull(host.WindowManager);
        using (var form = new FormHost())
        {
            CtGraphicsInterface fgi = form.GraphicsInterface;
            form.Show();
            Assert.Same(fgi, form.GraphicsInterface);
            Assert.NotNull(form.WindowManager);
            // The native wizard's answer is handed on: a cancel is no acceptance.
            using (var wizard = new CtWizard()) Assert.Equal(System.Windows.Forms.DialogResult.Cancel, wizard.ShowDialog(form));
        }
        int downs = 0, wheels = 0;
        host.MouseDown += (s, e) => downs++;
        host.MouseWheel += (s, e) => wheels++;
        var e0 = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 5, 5, 120);
        // The host has nothing to take these events, so each is expected to reach its handler
        // exactly once.
        host.Down(e0);
        host.Wheel(e0);
        Assert.Equal(1, downs);
        Assert.Equal(1, wheels);

        var canvas = new CTWMCanvas { Size = new Size(64, 48) };
        CtGraphicsInterface cgi = canvas.WMCanvasInit();
        Assert.NotNull(cgi);
        cgi.BeginDraw();
        // World is set between BeginDraw and EndDraw and read back as the same translation.
        cgi.World = CtMatrix4x4.Translate(1, 2, 3);
        Near(new CtVector3D(1, 2, 3), CtVector3D.Zero * cgi.World);
        cgi.EndDraw();
        canvas.Dispose();
    }
}
