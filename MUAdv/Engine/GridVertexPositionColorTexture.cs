/*
 * Builds and draws a flat rectangular mesh of columns×rows cells for XNA/MonoGame, with texture
 * coordinates that can be edited per vertex. BuildGeometry must run first. It fills Vertices in
 * row-major order, with (columns+1) vertices per row, and puts two triangles per cell into
 * Indices. Draw, the UV accessors and GetDefaultUV all rely on that layout and on Width and
 * Height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Engine
{
	public class GridVertexPositionColorTexture
	{
		public GridVertexPositionColorTexture() { }
		public VertexPositionColorTexture[] Vertices { get; set; }
		public short[] Indices { get; set; }
		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public Vector2 CellSize { get; protected set; }
		
		/// <summary>
		/// Indices are shorts, so every vertex index must fit in a short: (columns+1)*(rows+1) can
		/// be at most 32768.
		/// </summary>
		public void BuildGeometry(int columns, int rows, Vector2 cellSize) {
			//store grid data
			Width = columns;
			Height = rows;
			CellSize = cellSize;

			//build vertices
			Vertices = new VertexPositionColorTexture[(Width+1) * (Height+1)];
			for (int x=0; x<Width+1; x++)
				for (int y=0; y<Height+1; y++) {
					// Vertices are stored row-major: with Width 2, the vertex at x=1, y=1 lands at
					// index 4 and sits at CellSize*(1,1).
					int index = y*(Width+1) + x;
					Vertices[index] = new VertexPositionColorTexture {
						Position = new Vector3(new Vector2(x, y) * CellSize, 0),
						Color = Color.White,
						TextureCoordinate = GetDefaultUV(index)
					};
				}

			//build indices
			Indices = new short[Width*Height*6];
			int idx = 0;
			for(int x=0; x<Width; x++)
				for (int y=0; y<Height; y++) {
					// These are the four corners of cell (x,y). For cell (0,0) with Width 2 they
					// are 0, 1, 3 and 4, giving triangles (0,1,3) and (3,1,4).
					int index0 = (y+0)*(Width+1) + x+0;
					int index1 = (y+0)*(Width+1) + x+1;
					int index2 = (y+1)*(Width+1) + x+0;
					int index3 = (y+1)*(Width+1) + x+1;
					Indices[idx + 0] = (short)index0;
					Indices[idx + 1] = (short)index1;
					Indices[idx + 2] = (short)index2;
					Indices[idx + 3] = (short)index2;
					Indices[idx + 4] = (short)index1;
					Indices[idx + 5] = (short)index3;
					idx += 6;
				}
		}

		public void Draw(GraphicsDevice graphicsDevice) {
			graphicsDevice.DrawUserIndexedPrimitives<VertexPositionColorTexture>
			(PrimitiveType.TriangleList, Vertices, 0, Vertices.Length, Indices, 0, Indices.Length / 3);
		}

		public void ResetUVs() {
			for (int i=0; i<Vertices.Length; i++) {
				// v is a copy of the vertex struct, so storing it back into the array is what
				// makes the change stick.
				var v = Vertices[i];
				v.TextureCoordinate = GetDefaultUV(i);
				Vertices[i] = v;
			}
		}
		public Vector2 GetUV0(int index) {
			return Vertices[index].TextureCoordinate;
		}
		public void SetUV0(int index,Vector2 value) {
			Vertices[index].TextureCoordinate = value;
		}

		public Vector2 GetDefaultUV(int index) {
			// Reverses the row-major index: with Width 2 and Height 2, index 4 gives x=1, y=1 and
			// UV (0.5,0.5), and the grid corners map to 0 and 1.
			int x = index % (Width+1);
			int y = index / (Width+1);
			return new Vector2((float)x/Width,(float)y/Height);
		}
	}
}
