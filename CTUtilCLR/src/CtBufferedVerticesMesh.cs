/*
 * Holds a triangle mesh as a vertex list plus index triples and draws it by expanding those
 * triples into flat per-corner arrays. Vertices come either from a native buffered mesh or from
 * the box and sphere builders, which fill BufferedVertices, add faces through addFace and then
 * copy the base positions into renderPositions and renderNormals. Before drawing, either
 * UpdateSoftwareBlendMesh (palette skinned) or UpdateNoneSoftwareBlendMesh (unskinned) has to fill
 * renderPositions and renderNormals, because renderTriangles reads those arrays and not the vertex
 * positions. RenderMesh then resizes the per-corner caches and issues one draw call per run of
 * faces that share a material.
 */
using System.Collections.Generic;

namespace CTUtilCLR {
	/// <summary>
	/// Mesh of vertices that use to bufferd faces.
	/// </summary>
	public class CtBufferedVerticesMesh : CtMeshBase {

		/// <summary>
		/// update cached buffers(positions, normals, uvs.)
		/// </summary>
		protected void updateBuffer() {
			// The caches hold three corners per face, so 12 faces need 36 slots; they are
			// reallocated only when the face count changes, which keeps repeated renders from
			// allocating.
			if( BufferedFaces.Count * 3 != positions.Length ) {
				positions = new CtVector3D[ BufferedFaces.Count * 3 ];
				normals = new CtVector3D[ BufferedFaces.Count * 3 ];
				uvs = new CtVector2D[ BufferedFaces.Count * 3 ];
			}
		}

		/// <summary>
		/// internal use only.
		/// </summary>
		internal static unsafe CtBufferedVerticesMesh CreateMeshFromCtMesh( CT_BasicBufferedMesh* basicMesh ) {
			CtBufferedVerticesMesh ret = new CtBufferedVerticesMesh();

			// Walks the native vertex array by pointer increment; each vertex carries four blend
			// weights and four palette indices, which CtMatrixPallet.UpdateSoftwareBlendMesh uses
			// later.
			CT_VertexPNUv4_c *pv = basicMesh->bufferedVertices;
			for( uint i = 0; i < basicMesh->bufferedVerticesCount; ++i, ++pv ) {
				CtVertex work = new CtVertex();
				work.Position = new CtVector3D( &pv->position );
				work.Normal = new CtVector3D( &pv->normal );
				work.UV = new CtVector2D( &pv->uv );

				work.Weight = new float[4];
				work.Weight[0] = pv->weights[0];
				work.Weight[1] = pv->weights[1];
				work.Weight[2] = pv->weights[2];
				work.Weight[3] = pv->weights[3];

				work.MatrixIndex = new int[4];
				work.MatrixIndex[0] = pv->matrixBlendIndices[0];
				work.MatrixIndex[1] = pv->matrixBlendIndices[1];
				work.MatrixIndex[2] = pv->matrixBlendIndices[2];
				work.MatrixIndex[3] = pv->matrixBlendIndices[3];

				ret.BufferedVertices.Add( work );
			}

			// Faces keep the native vertex indices, which index into BufferedVertices in the order
			// the vertices were added above.
			CT_BufferedFace_c *pf = basicMesh->bufferedFaces;
			for( uint i = 0; i < basicMesh->bufferedFacesCount; ++i, ++pf ) {
				CtBufferedFace work = new CtBufferedFace();
				work.MaterialIndex = pf->materialIndex;
				work.VertexIndex0 = pf->vertexIndex0;
				work.VertexIndex1 = pf->vertexIndex1;
				work.VertexIndex2 = pf->vertexIndex2;
				ret.BufferedFaces.Add( work );
			}

			return ret;
		}

		/// <summary>
		/// create box mesh, centered on the origin.
		/// </summary>
		public static CtBufferedVerticesMesh CreateBox( float w, float h, float d ) {
			CtBufferedVerticesMesh ret = new CtBufferedVerticesMesh();
			// Half extents center the box on the origin, e.g. w=2 gives x from -1 to 1.
			float x = w / 2.0f, y = h / 2.0f, z = d / 2.0f;
			// 面ごとに法線と、その面の4隅 (外から見て時計回り)
			float[][] sides = {
				new float[] { 0, 0, -1,  -x, y, -z,  x, y, -z,  x, -y, -z,  -x, -y, -z },
				new float[] { 0, 0, 1,   x, y, z,  -x, y, z,  -x, -y, z,  x, -y, z },
				new float[] { -1, 0, 0,  -x, y, z,  -x, y, -z,  -x, -y, -z,  -x, -y, z },
				new float[] { 1, 0, 0,   x, y, -z,  x, y, z,  x, -y, z,  x, -y, -z },
				new float[] { 0, 1, 0,   -x, y, z,  x, y, z,  x, y, -z,  -x, y, -z },
				new float[] { 0, -1, 0,  -x, -y, -z,  x, -y, -z,  x, -y, z,  -x, -y, z },
			};
			// Each side gets its own four vertices so every corner carries that side's flat
			// normal; six sides give 24 vertices and 12 triangles.
			foreach( float[] s in sides ) {
				int b = ret.BufferedVertices.Count;
				for( int i = 0; i < 4; ++i ) {
					CtVertex v = new CtVertex();
					v.Position = new CtVector3D( s[3 + i * 3], s[4 + i * 3], s[5 + i * 3] );
					v.Normal = new CtVector3D( s[0], s[1], s[2] );
					// Corners 0 to 3 get UVs (0,0), (1,0), (1,1), (0,1), mapping the whole texture
					// onto each side.
					v.UV = new CtVector2D( ( i == 1 || i == 2 ) ? 1.0f : 0.0f, ( i >= 2 ) ? 1.0f : 0.0f );
					v.VertexID = b + i;
					ret.BufferedVertices.Add( v );
				}
				// The quad is split along the diagonal from corner 0 to corner 2.
				ret.addFace( b, b + 1, b + 2 );
				ret.addFace( b, b + 2, b + 3 );
			}
			// Copies the base vertices into the render arrays so the box can be drawn without
			// skinning.
			ret.UpdateNoneSoftwareBlendMesh();
			return ret;
		}

		/// <summary>
		/// create sphere mesh, centered on the origin.
		/// </summary>
		public static CtBufferedVerticesMesh CreateSphere( float radius, int stack, int slice ) {
			CtBufferedVerticesMesh ret = new CtBufferedVerticesMesh();
			// Builds stack+1 rings of slice+1 vertices; the last column repeats the first position
			// with u=1 so the texture does not wrap back to 0 at the seam, e.g. stack=2, slice=3
			// gives 12 vertices.
			for( int i = 0; i <= stack; ++i ) {
				double phi = System.Math.PI * i / stack;
				for( int j = 0; j <= slice; ++j ) {
					double theta = 2.0 * System.Math.PI * j / slice;
					CtVertex v = new CtVertex();
					// phi=0 is the +Y pole and phi=π the -Y pole; the unit direction is the normal
					// and, scaled by radius, the position.
					v.Normal = new CtVector3D( (float)( System.Math.Sin( phi ) * System.Math.Cos( theta ) ), (float)System.Math.Cos( phi ), (float)( System.Math.Sin( phi ) * System.Math.Sin( theta ) ) );
					v.Position = v.Normal * radius;
					v.UV = new CtVector2D( (float)j / slice, (float)i / stack );
					v.VertexID = ret.BufferedVertices.Count;
					ret.BufferedVertices.Add( v );
				}
			}
			for( int i = 0; i < stack; ++i ) {
				for( int j = 0; j < slice; ++j ) {
					// a is vertex j on ring i and b the vertex below it on ring i+1, so each grid
					// cell becomes two triangles; stack=2, slice=3 yields 12 faces.
					int a = i * ( slice + 1 ) + j, b = a + slice + 1;
					ret.addFace( a, a + 1, b + 1 );
					ret.addFace( a, b + 1, b );
				}
			}
			ret.UpdateNoneSoftwareBlendMesh();
			return ret;
		}

		/// <summary>
		/// Appends a face with material 0 and stores the unit normal of the cross product of edges
		/// v0→v1 and v0→v2, so the winding order sets which way the normal points.
		/// </summary>
		void addFace( int v0, int v1, int v2 ) {
			CtBufferedFace f = new CtBufferedFace();
			f.VertexIndex0 = v0;
			f.VertexIndex1 = v1;
			f.VertexIndex2 = v2;
			f.MaterialIndex = 0;
			CtVector3D e1 = BufferedVertices[v1].Position - BufferedVertices[v0].Position;
			CtVector3D e2 = BufferedVertices[v2].Position - BufferedVertices[v0].Position;
			f.FaceNormal = CtVector3D.Normalize( CtVector3D.Cross( e1, e2 ) );
			BufferedFaces.Add( f );
		}

		/// <summary>
		/// constructor.
		/// </summary>
		public CtBufferedVerticesMesh() {
			// Caches start at length 1, so the first updateBuffer or blend update reallocates them
			// to their real sizes.
			BufferedVertices = new List< CtVertex >();
			BufferedFaces = new List< CtBufferedFace >();
			positions = new CtVector3D[1];
			normals = new CtVector3D[1];
			uvs = new CtVector2D[1];
			renderPositions = new CtVector3D[1];
			renderNormals = new CtVector3D[1];
		}

		/// <summary>
		/// render mesh.
		/// uses immediate mode.
		/// </summary>
		void renderTriangles(CtGraphicsInterface gi, CtMaterial[] materials) {
			// currentIndex counts the corners written for the current material run; each run
			// refills the caches from index 0.
			int currentIndex = 0;

			// カレントマテリアルをメンバから取る
			int currentMat = BufferedFaces[0].MaterialIndex;

			for( int i = 0; i < BufferedFaces.Count; ++i ) {
				// Faces are grouped only by consecutive material index, so the sequence 0,0,1,0
				// issues three draw calls.
				if (currentMat != BufferedFaces[i].MaterialIndex) {
					// マテリアルが変わったので、カレントマテリアルに対してそれまでの三角ポリゴンを描画する。
					gi.SetRenderMaterial( materials[currentMat] );

					gi.RenderTriangles( this.positions, this.normals, this.uvs, currentIndex );
				
					// カレントマテリアルを更新、カレントインデックスをクリア
					currentMat = BufferedFaces[i].MaterialIndex;
					currentIndex = 0;
				}
			
				// カレントマテリアルならバッファに詰める
				positions[currentIndex+0] = renderPositions[BufferedFaces[i].VertexIndex0];
				normals[currentIndex+0] = renderNormals[BufferedFaces[i].VertexIndex0];
				uvs[currentIndex+0] = BufferedVertices[BufferedFaces[i].VertexIndex0].UV;
				++currentIndex;
			
				positions[currentIndex+0] = renderPositions[BufferedFaces[i].VertexIndex1];
				normals[currentIndex+0] = renderNormals[BufferedFaces[i].VertexIndex1];
				uvs[currentIndex+0] = BufferedVertices[BufferedFaces[i].VertexIndex1].UV;
				++currentIndex;
			
				positions[currentIndex+0] = renderPositions[BufferedFaces[i].VertexIndex2];
				normals[currentIndex+0] = renderNormals[BufferedFaces[i].VertexIndex2];
				uvs[currentIndex+0] = BufferedVertices[BufferedFaces[i].VertexIndex2].UV;
				++currentIndex;
			}

			// Draws the last run, which the loop itself never draws.
			gi.SetRenderMaterial( materials[currentMat] );
			gi.RenderTriangles( this.positions, this.normals, this.uvs, currentIndex );
		}

		/// <summary>
		/// render.
		/// </summary>
		public override void RenderMesh( CtGraphicsInterface gi, CtMaterial[] materials ) {
			// Resizes the caches first so renderTriangles has room for three corners per face.
			this.updateBuffer();
			if( BufferedVertices.Count > 0 && BufferedFaces.Count > 0 ) {
				renderTriangles( gi, materials );
			}
		}

		/// <summary>
		/// update software per vertex blend.
		/// </summary>
		public override void UpdateSoftwareBlendMesh( CtMatrixPallet pallet ) {
			// The output arrays need one entry per vertex; vertices without weights or matrix
			// indices are skipped by the palette and keep their previous values.
			if( BufferedVertices.Count != renderPositions.Length ) {
				renderPositions = new CtVector3D[ BufferedVertices.Count ];
				renderNormals = new CtVector3D[ BufferedVertices.Count ];
			}
			pallet.UpdateSoftwareBlendMesh( BufferedVertices.ToArray(), ref renderPositions, ref renderNormals );
		}

		/// <summary>
		/// don't software per vertex blend.
		/// </summary>
		public override void UpdateNoneSoftwareBlendMesh() {
			if( BufferedVertices.Count != renderPositions.Length ) {
				renderPositions = new CtVector3D[ BufferedVertices.Count ];
				renderNormals = new CtVector3D[ BufferedVertices.Count ];
			}

			// Copies the unblended positions and normals, replacing any earlier skinning result.
			for( int i = 0; i < BufferedVertices.Count; ++i ) {
				CtVertex vertex = BufferedVertices[i];
				renderPositions[i] = vertex.Position;
				renderNormals[i] = vertex.Normal;
			}
		}

		public List< CtVertex > BufferedVertices;				// vertices.
		public List< CtBufferedFace > BufferedFaces;				// buffers face.
		
		#region << variables >>

		// cached buffers.
		protected CtVector3D[] positions;
		protected CtVector3D[] normals;
		protected CtVector2D[] uvs;
		protected CtVector3D[] renderPositions;
		protected CtVector3D[] renderNormals;
		#endregion
	}
}
