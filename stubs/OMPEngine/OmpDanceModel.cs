// Stand-in for the model engine's dance model (OMP.OmpDanceModel): not the real character engine.
// Its skeleton is the 19 bones of the player's default bone list, placed by forward kinematics
// from the pose it is given, so bone positions follow the dance. It draws nothing, has no physics,
// and takes no mouse edits. It keeps the model's names, copyrights, warning texts, permissions
// and thumbnail, writes them in a plain form of its own (not the real .mcha format, nor its
// encrypted .header/.body pair), and reads that form back when constructed from such a file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;

namespace OMP
{
    public class OmpDanceModel : IDanceModel
    {
        /// <summary>
        /// Each bone's parent and its rest offset from that parent (the model stands about 17
        /// units tall, facing -Z, its left side at +X).
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, CtVector3D>> skeleton = new Dictionary<string, KeyValuePair<string, CtVector3D>>
        {
            { "Hips", bone(null, 0, 9, 0) },
            { "Chest", bone("Hips", 0, 1.5f, 0) }, { "Chest2", bone("Chest", 0, 1.5f, 0) },
            { "Neck", bone("Chest2", 0, 1.5f, 0) }, { "Head", bone("Neck", 0, 1, 0) },
            { "LeftCollar", bone("Chest2", 0.5f, 1.2f, 0) }, { "LeftShoulder", bone("LeftCollar", 1.2f, 0, 0) },
            { "LeftElbow", bone("LeftShoulder", 2.5f, 0, 0) }, { "LeftWrist", bone("LeftElbow", 2.3f, 0, 0) },
            { "RightCollar", bone("Chest2", -0.5f, 1.2f, 0) }, { "RightShoulder", bone("RightCollar", -1.2f, 0, 0) },
            { "RightElbow", bone("RightShoulder", -2.5f, 0, 0) }, { "RightWrist", bone("RightElbow", -2.3f, 0, 0) },
            { "LeftHip", bone("Hips", 0.9f, -0.5f, 0) }, { "LeftKnee", bone("LeftHip", 0, -4, 0) }, { "LeftAnkle", bone("LeftKnee", 0, -4, 0) },
            { "RightHip", bone("Hips", -0.9f, -0.5f, 0) }, { "RightKnee", bone("RightHip", 0, -4, 0) }, { "RightAnkle", bone("RightKnee", 0, -4, 0) },
        };

        private static KeyValuePair<string, CtVector3D> bone(string parent, float x, float y, float z)
        {
            return new KeyValuePair<string, CtVector3D>(parent, new CtVector3D(x, y, z));
        }

        private Dictionary<string, CtVector3D> positions = new Dictionary<string, CtVector3D>();
        private Dictionary<string, double[]> rotations = new Dictionary<string, double[]>();

        private const string marker = "OMP stand-in model 1";

        public string ContentFileName { get; private set; }
        public List<ModelStringData> ModelNames = new List<ModelStringData>();
        public List<string> CopyRights = new List<string>();
        public List<ModelStringData> OutputWarningMessage = new List<ModelStringData>();
        public bool IsAllowShotPhoto { get; private set; }
        public bool IsAllowRecordMovie { get; private set; }
        public Bitmap ThumbnailBitmap { get; set; }
        public bool IsStoreTextureData { get; set; }
        public List<string> WriteErrors = new List<string>();
        public OmpModelEffectParams ModelEffectParams = new OmpModelEffectParams();
        public AutoTraceCameraWork CurrentCameraWork { get; set; }

        /// <summary>
        /// A model file this stand-in did not write gives a model with no texts.
        /// </summary>
        public OmpDanceModel(string modelFile, CtGraphicsInterface gi)
        {
            ContentFileName = modelFile;
            CleanPose();
            using (BinaryReader br = OpenOwnFile(modelFile, marker))
            {
                if (br == null) return;
                ModelNames = readTexts(br);
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++) CopyRights.Add(br.ReadString());
                OutputWarningMessage = readTexts(br);
                setPermissions(br.ReadUInt32());
                ThumbnailBitmap = ReadBitmap(br);
            }
        }

        public bool IsHasOutputWarningMessage
        {
            get { return OutputWarningMessage.Count > 0; }
        }

        public string GetOutputWarningMessage(MchaLanguageID languageID)
        {
            return ModelStringData.GetText(languageID, OutputWarningMessage);
        }

        /// <summary>
        /// Writes the model; permissionFlags: 1 allows photos, 2 allows movies.
        /// </summary>
        public void WriteModelToMchaFile(BinaryWriter bw, uint permissionFlags)
        {
            writeHeader(bw, permissionFlags);
            WriteBitmap(bw, ThumbnailBitmap);
        }

        /// <summary>
        /// Writes the model as a header (its texts and permissions) and a body (its data).
        /// </summary>
        public void WriteModelTodMchaFiles(BinaryWriter header, BinaryWriter body, uint permissionFlags)
        {
            writeHeader(header, permissionFlags);
            WriteBitmap(body, ThumbnailBitmap);
        }

        private void writeHeader(BinaryWriter bw, uint permissionFlags)
        {
            WriteErrors = new List<string>();
            if (ModelNames.Count == 0) WriteErrors.Add("The model has no name.");
            bw.Write(marker);
            writeTexts(bw, ModelNames);
            bw.Write(CopyRights.Count);
            foreach (string c in CopyRights) bw.Write(c);
            writeTexts(bw, OutputWarningMessage);
            bw.Write(permissionFlags);
            setPermissions(permissionFlags);
        }

        private void setPermissions(uint flags)
        {
            IsAllowShotPhoto = (flags & 1u) != 0;
            IsAllowRecordMovie = (flags & 2u) != 0;
        }

        private static void writeTexts(BinaryWriter bw, List<ModelStringData> texts)
        {
            bw.Write(texts.Count);
            foreach (ModelStringData t in texts)
            {
                bw.Write((int)t.LanguageID);
                bw.Write(t.Text ?? "");
            }
        }

        private static List<ModelStringData> readTexts(BinaryReader br)
        {
            List<ModelStringData> texts = new List<ModelStringData>();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++) texts.Add(new ModelStringData((MchaLanguageID)br.ReadInt32(), br.ReadString()));
            return texts;
        }

        /// <summary>
        /// A reader past the marker of a file this stand-in wrote, or null for any other file or
        /// none; the stage stand-in uses it too.
        /// </summary>
        internal static BinaryReader OpenOwnFile(string file, string fileMarker)
        {
            if (!File.Exists(file)) return null;
            BinaryReader br = new BinaryReader(File.OpenRead(file));
            try
            {
                if (br.ReadString() == fileMarker) return br;
            }
            catch (EndOfStreamException)
            {
            }
            br.Close();
            return null;
        }

        /// <summary>
        /// A picture as its PNG bytes after their length (0 for none); the stage stand-in uses it too.
        /// </summary>
        internal static void WriteBitmap(BinaryWriter bw, Bitmap bitmap)
        {
            byte[] png = new byte[0];
            if (bitmap != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    png = ms.ToArray();
                }
            }
            bw.Write(png.Length);
            bw.Write(png);
        }

        internal static Bitmap ReadBitmap(BinaryReader br)
        {
            int length = br.ReadInt32();
            return length > 0 ? new Bitmap(new MemoryStream(br.ReadBytes(length))) : null;
        }

        public void LoadResource(CtGraphicsInterface gi)
        {
        }

        public void CleanPose()
        {
            SetPose(new DancePose(BoneNames.Values));
        }

        /// <summary>
        /// There is no physics engine here.
        /// </summary>
        public void BuildPhysicsWorld()
        {
        }

        public void ApplyCameraBarriers(CtCameraController camera)
        {
        }

        /// <summary>
        /// The stand-in has no edit handles: it takes no mouse event.
        /// </summary>
        public bool OnMouseDown(MouseEventArgs e, CtCameraController camera, Size clientSize, OmpCharEditState state) { return false; }
        public bool OnMouseMove(MouseEventArgs e, CtCameraController camera, Size clientSize, OmpCharEditState state) { return false; }
        public bool OnMouseUp(MouseEventArgs e, CtCameraController camera, Size clientSize, OmpCharEditState state) { return false; }

        public void SetPose(DancePose pose)
        {
            positions.Clear();
            rotations.Clear();
            // BoneNames lists every parent before its children.
            foreach (string name in BoneNames.Values)
            {
                KeyValuePair<string, CtVector3D> b = skeleton[name];
                double[] local = euler(pose.GetRotation(name));
                if (b.Key == null)
                {
                    positions[name] = b.Value + pose.RootPosition;
                    rotations[name] = local;
                }
                else
                {
                    double[] parent = rotations[b.Key];
                    positions[name] = positions[b.Key] + apply(parent, b.Value);
                    rotations[name] = mul(parent, local);
                }
            }
        }

        public CtVector3D GetBonePosition(string boneName)
        {
            CtVector3D p;
            return positions.TryGetValue(boneName, out p) ? p : CtVector3D.Zero;
        }

        /// <summary>
        /// Rz * Ry * Rx of the angles in degrees, as a row-major 3x3 matrix for column vectors.
        /// </summary>
        private static double[] euler(CtVector3D deg)
        {
            double x = deg.X * Math.PI / 180, y = deg.Y * Math.PI / 180, z = deg.Z * Math.PI / 180;
            double[] rx = { 1, 0, 0, 0, Math.Cos(x), -Math.Sin(x), 0, Math.Sin(x), Math.Cos(x) };
            double[] ry = { Math.Cos(y), 0, Math.Sin(y), 0, 1, 0, -Math.Sin(y), 0, Math.Cos(y) };
            double[] rz = { Math.Cos(z), -Math.Sin(z), 0, Math.Sin(z), Math.Cos(z), 0, 0, 0, 1 };
            return mul(rz, mul(ry, rx));
        }

        private static double[] mul(double[] a, double[] b)
        {
            double[] r = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
            return r;
        }

        private static CtVector3D apply(double[] m, CtVector3D v)
        {
            return new CtVector3D(
                (float)(m[0] * v.X + m[1] * v.Y + m[2] * v.Z),
                (float)(m[3] * v.X + m[4] * v.Y + m[5] * v.Z),
                (float)(m[6] * v.X + m[7] * v.Y + m[8] * v.Z));
        }
    }

    public class OmpModelEffectParams
    {
        public bool IsEnablePhysics;
    }

    /// <summary>
    /// What the character editor is editing; the stand-in model has nothing to edit by hand.
    /// </summary>
    public class OmpCharEditState
    {
    }
}
