/*
 * Builds and draws a wireframe net made of five stacked rings of twelve points each. Update
 * rebuilds ring 0 on a circle of radius 0.875. It derives each lower ring from the one above by
 * scaling, lowering and twisting it, and shifts a ring sideways while the 2D ball position lies
 * inside it. It then moves every point to the NetRing center and emits line segments between
 * neighbouring rings. render draws those segments, optionally through a transform and again as a
 * mirrored copy. Ring points and sideways offsets are static, so they persist between frames and
 * are shared by every instance.
 */
namespace Basket
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework;
	using static Collision.Dimensions;
	using static Maximinus.Drawing3D;

	public class Filet
	{
		/// <summary>
		/// Per-ring parameters: entry i of Scales and OffsetsBase says how ring i is made from ring
		/// i-1, so Update never reads entry 0.
		/// </summary>
		public class Lines
		{
			public const int Number = 5;
			public const int div = 12;

			private static float[] Scales =
			{
				1.0f,
				0.6f,
				0.95f,
				0.95f,
				0.95f
			};

			/// <summary>
			/// Static initializers run in declaration order, so this must stay below Scales, which
			/// InitializeScales reads.
			/// </summary>
			public static Matrix[] ScaleMatrixes = InitializeScales; 

			private static float[] OffsetsBase =
			{
				0.0f,
				-0.75f,
				-0.33f,
				-0.33f,
				-0.33f,
			};

			public static Matrix[] OffsetBaseMatrixes = InitializeOffsetBase; 

			/// <summary>
			/// Current X shift of each ring, kept across frames so a shift made while the ball
			/// touches a ring can decay afterwards.
			/// </summary>
			public static float[] Offsets = new float[Number];

			/// <summary>
			/// Cleared and refilled by every Update; afterwards the points are already moved to the
			/// circle center.
			/// </summary>
			public static List<Vector3>[] Circles =
			{
				new List<Vector3>(),
				new List<Vector3>(),
				new List<Vector3>(),
				new List<Vector3>(),
				new List<Vector3>()
			};

			private static Matrix[] InitializeScales
			{
				get
				{
					Matrix[] ret = new Matrix[Scales.Length];

					for(int i=0; i<Scales.Length; ++i)
						ret[i] = Matrix.CreateScale(Scales[i]);
					
					return ret;
				}
			}

			private static Matrix[] InitializeOffsetBase
			{
				get
				{
					Matrix[] ret = new Matrix[OffsetsBase.Length];

					for(int i=0; i<OffsetsBase.Length; ++i)
						ret[i] = Matrix.CreateTranslation(new Vector3(0.0f, OffsetsBase[i], 0.0f));
					
					return ret;
				}
			}
		}
		
		private static readonly Vector2 circleCenter = NetRing.PtCenter_2D;
		private static readonly Matrix CircleCenterMatrix = Matrix.CreateTranslation(new Vector3(circleCenter.X, circleCenter.Y, 0));
		
		private static Color col = Color.White;

		private const float radius = 0.875f; // ball.radius
		private readonly Vector3 Pstart = new Vector3(+radius, 0.0f, 0.0f);

		/// <summary>
		/// Twelve steps of pi/6 make one full turn, which gives ring 0 its twelve points; pi/12
		/// twists each lower ring by half a step relative to the ring above.
		/// </summary>
		private static readonly Matrix RotYPiDivBy6 = Matrix.CreateRotationY((float)Math.PI / 6.0f);
		private static readonly Matrix RotYPiDivBy12 = Matrix.CreateRotationY((float)Math.PI / 12.0f);
				
		/// <summary>
		/// 12 points times 4 gaps between rings times 2 segments per point gives 96 segments, so
		/// LineList drawing needs 192 vertices.
		/// </summary>
		private const int PrimitiveNumber = Lines.div * (Lines.Number - 1) * 2; // LineList
		
		private GraphicsDevice dev;
		private ModelAlphaBones obj1;
		private BasicEffect effect;
		private VertexDeclaration vertexDeclaration;

		private List<VertexPositionColor> lines;
		/// <summary>
		/// Builds a new array from lines each time it is read.
		/// </summary>
		private VertexPositionColor[] PointListArray { get { return lines.ToArray(); } }
		
		private static VertexPositionColor[] InitializedArray
		{
			get
			{
				VertexPositionColor[] ret = new VertexPositionColor[PrimitiveNumber * 2];
				for(int i=0;i<PrimitiveNumber * 2;i++)
					ret[i] = new VertexPositionColor();
				return ret;
			}
		}
		
		private Vector3 P = Vector3.Zero;
		/// <summary>
		/// Sized for all 192 vertices and reused by render whenever a transform is requested.
		/// </summary>
		private VertexPositionColor[] transformed = InitializedArray;
		
		public Filet(GraphicsDevice dev, ModelAlphaBones obj1)
		{
			this.dev = dev;
			this.obj1 = obj1;
			
			effect = new BasicEffect(dev, null);
			vertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);

			lines = new List<VertexPositionColor>();
		}

		public void Update()
		{
			Update(Vector2.Zero);
		}

		public void Update(Vector2 ballPos)
		{
			lines.Clear();
			for(int i=0;i<Lines.Number;++i)
			{
				Lines.Circles[i].Clear();
				if(i == 0)
				{
					P = Pstart;

					for(int j=0;j<Lines.div;++j)
					{
						Lines.Circles[i].Add(P);
						P = Vector3.Transform(P, RotYPiDivBy6);
					}
				}
				else
				{
					// With XNA's row-vector order a point is scaled, then lowered, then rotated.
					// For ring 1, (0.875,0,0) becomes (0.525,-0.75,0) before rotation; ring 2 then
					// sits at Y = -0.75*0.95-0.33 = -1.0425, because the scale also shrinks the
					// previous Y.
					Matrix TransposeMatrix = Lines.ScaleMatrixes[i] * Lines.OffsetBaseMatrixes[i] * RotYPiDivBy12;
					
					// Built from the previous ring after its own shift, so a shift on one ring
					// carries into every ring below it.
					foreach (Vector3 j in Lines.Circles[i-1])
					{
						Lines.Circles[i].Add(Vector3.Transform(j, TransposeMatrix));
					}

					// The ball is made relative to the circle center because the rings have not
					// been moved to the center yet.
					UpdateIfBallCollision(Lines.Circles[i], i, ballPos-circleCenter, Lines.div);
				}
			}
			
			for(int i=0;i<Lines.Number;++i)
			{
				for(int j=0;j<Lines.div;++j)
				{
					// The move to the center happens only after every collision test, so those
					// tests see center-relative points.
					Lines.Circles[i][j] = Vector3.Transform(Lines.Circles[i][j], CircleCenterMatrix);
				}
				if(i > 0)
				{
					VertexPositionColor vt = new VertexPositionColor();
					vt.Color = col;

					for(int j=0;j<Lines.div;++j)
					{
						// Wraps to the last point: j = 0 gives jp = 11.
						int jp = j-1;
						if(jp < 0) jp += Lines.div;
						
						// Each point of the ring above gets two segments, one to the point below
						// and one to the previous point below, which forms the zigzag mesh.
						vt.Position = Lines.Circles[i-1][j];
						lines.Add(vt);
						vt.Position = Lines.Circles[i][j];
						lines.Add(vt);

						vt.Position = Lines.Circles[i-1][j];
						lines.Add(vt);
						vt.Position = Lines.Circles[i][jp];
						lines.Add(vt);
					}
				}
			}
		}
		
		private void UpdateIfBallCollision(List<Vector3> line, int lineIndex, Vector2 ball, int div)
		{
			float offset = 0.0f;

			// All points of a ring share one Y, so the ball counts as inside when it is within
			// radius of that height and its X lies between points 5 and 0, both shifted by the
			// ring's stored offset.
			if(ball.Y < line[0].Y + radius && ball.Y > line[0].Y - radius &&
				ball.X < line[0].X + 0.0f + Lines.Offsets[lineIndex] &&
				ball.X > line[5].X - 0.0f + Lines.Offsets[lineIndex])
			{
				// The offset is measured from the midpoint of points 0 and 5.
				offset = ball.X - (line[0].X+line[5].X)/2.0f;
			}
			
			float off2 = 0.0f;
			
			// An offset of exactly zero is treated as no contact.
			if(offset != 0.0f)
			{
				// Limits the shift, so a ball 1.0 from the midpoint still moves the ring by only
				// 0.66.
				offset = MathHelper.Clamp(offset, -0.66f, 0.66f);
				Lines.Offsets[lineIndex] = offset;

				for(int i=0; i<div; ++i)
				{
					line[i] = new Vector3(line[i].X + offset, line[i].Y, line[i].Z);
				}
			}
			else if(Lines.Offsets[lineIndex] != 0.0f)
			{
				// Without contact the stored shift shrinks each frame, for example 0.66, then
				// 0.574, then 0.4995.
				Lines.Offsets[lineIndex] *= 0.87f;
				off2 = Lines.Offsets[lineIndex];

				for(int i=0; i<div; ++i)
					line[i] = new Vector3(line[i].X + off2, line[i].Y, line[i].Z);
			}
		}

		public void render(Matrix viewMat, Matrix projMat, Vector3 lightDir, bool useTransform, Matrix transform, bool invertNet)
		{
			if(invertNet)
			{
				// Draws the mirrored copy first: the caller's transform is replaced by a half-turn
				// about Y plus an 80-unit X shift. Passing false stops further recursion, and this
				// draw ends before the outer call refills the shared transformed buffer.
				render(viewMat, projMat, lightDir, true,
					Matrix.CreateRotationY((float)Math.PI) * Matrix.CreateTranslation(80.0f, 0.0f, 0.0f), false);
			}
			
			if(useTransform)
			{
				// Relies on Update having filled lines.
				for(int i=0;i<lines.Count;i++)
				{
					transformed[i].Position = Vector3.Transform(lines[i].Position, transform);
					transformed[i].Color = lines[i].Color;
				}
			}
			
			effect.View = viewMat;
			effect.Projection = projMat;
			effect.VertexColorEnabled = true;
			
			effect.Begin();
			
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin();

				dev.VertexDeclaration = vertexDeclaration;
				
				dev.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, useTransform ? transformed : PointListArray, 0, PrimitiveNumber);
					
				pass.End();
			}
			effect.End();
		}
	}
}
