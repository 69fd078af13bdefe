namespace CTUtilCLR {

	/// <summary>
	/// 2D Vertex.
	/// </summary>
	public class CtVertex2D {
		/// <summary>
		/// constructor.
		/// </summary>
		public CtVertex2D(float x, float y) {
			// V is assigned field by field, so it must already be a non-null instance when this
			// runs.
			V.X = x;
			V.Y = y;
			HalfEdge = null;
		}

		/// <summary>
		/// 頂点情報
		/// </summary>
		public CtVector2D V;
		/// <summary>
		/// 半辺情報
		/// </summary>
		public CtHalfEdge2D HalfEdge;
	};

	/// <summary>
	/// 2D Half Edge.
	/// </summary>
	public class CtHalfEdge2D {
		/// <summary>
		/// constructor.
		/// </summary>
		public CtHalfEdge2D() {
			Vertex = null;
			Next = null;
			Pair = null;
			triangle = null;
		 	// A constrained edge is one that must always remain.
		 	isConstrained = false;
		}

        /// <summary>
        /// 頂点ポインタ<br/>
        /// 自分が始点となっている頂点へのポインタ
        /// </summary>
		public CtVertex2D Vertex;

        /// <summary>
        /// 半辺ポインタ<br/>
        /// 次の半辺へのポインタ
        /// </summary>
		public CtHalfEdge2D Next;
		
		/// <summary>
		/// 反対側の半辺へのポインタ
		/// </summary>
		public CtHalfEdge2D Pair;

		/// <summary>
		/// 三角形ポインタ<br/>
		/// この半辺が属する三角形へのポインタ
		/// </summary>
		public CtTriangle2D triangle;
		
		/// <summary>
		/// true だと必ず残るエッジです。
		/// </summary>
		public bool isConstrained;
	};
	
	/// <summary>
	/// 三角形
	/// </summary>
	public class CtTriangle2D {
		public CtTriangle2D(CtHalfEdge2D he) {
			HalfEdge = he;
			// This links all three half-edges back to this triangle. A cycle shorter than three
			// stops at the first null Next.
			SetTriangleToHalfEdges();
		}

		public CtTriangle2D() {
			HalfEdge = null;
		}
	
		/// <summary>
		/// 指定した番号の頂点座標を返します。
		/// </summary>
		/// <param name="i">intが渡されます。</param>
		/// <returns>Vector2</returns>
		public CtVector2D GetPosition(int i) {
			// Vertices are taken by following Next from HalfEdge, so the half-edges must form a
			// three-edge cycle.
			switch(i){
				case 0:return HalfEdge.Vertex.V;
				case 1:return HalfEdge.Next.Vertex.V;
				case 2:return HalfEdge.Next.Next.Vertex.V;
			}
			// An index outside 0..2 returns the origin instead of throwing.
			return new CtVector2D(0f, 0f);
		}

		/// <summary>
		/// 自身の半辺に、自身へのポインタを持たせます。
		/// </summary>
		/// <returns>void</returns>
		public void SetTriangleToHalfEdges() {
			if(HalfEdge!=null) {
				HalfEdge.triangle = this;
				if(HalfEdge.Next != null) {
					HalfEdge.Next.triangle = this;
					if(HalfEdge.Next.Next != null) {
						HalfEdge.Next.Next.triangle = this;
					}
				}
			}
		}

		/// <summary>
		/// 三角形の中心座標です。
		/// </summary>
		public CtVector2D Center {
			get {
				// This is the centroid, the average of the three corners. For (0,0), (3,0) and
				// (0,3) it gives (1,1).
				return (GetPosition(0) + GetPosition(1) + GetPosition(2)) / 3.0f;
			}
		}

		/// <summary>
		/// 半辺であり、3つの頂点を代理して持っていることになります。
		/// </summary>
		public CtHalfEdge2D HalfEdge;
	};

	/// <summary>
	/// ジオメトリ計算クラス
	/// </summary>
	public class CtGeometryUtil {
		public CtGeometryUtil() {
		}
	}
}
