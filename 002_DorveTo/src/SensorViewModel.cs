/*
 * Keeps markers in a list of vertex batches, remembers which batch holds each marker, and draws
 * all batches with one shader program. The list always holds at least one batch. The constructor
 * and Stop move the current batches aside into a copy list and start again with one empty batch.
 * Markers go into the last batch, and a new batch is opened once that one holds more than 50000
 * items. Reset disposes the batches that were moved aside.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SensorViewModel : JbcHandlerType, INotifiable
{
	private readonly IVersionComparer m_renderingKernelService;
	private readonly IList<IVertexBatch> m_openGLPolygonRenderBatches;
	/// <summary>
	/// Maps each marker to the index of its batch. Indices stay valid because batches are only
	/// appended until the list is reset.
	/// </summary>
	private readonly Dictionary<MarkerStyle, int> m_vertexGroupIndicesByPolygon;
	private int m_shaderProgram;
	private List<IVertexBatch> m_openGLPolygonRenderBatchesCopy;

	public SensorViewModel(IVersionComparer renderingKernelService)
	{
		this.m_renderingKernelService = renderingKernelService;
		this.m_openGLPolygonRenderBatches = new List<IVertexBatch>();
		this.m_vertexGroupIndicesByPolygon = new Dictionary<MarkerStyle, int>();

		this._ResetManagedCopy();
	}


	void INotifiable.OnNotified()
	{
		// The returned integer is stored as the program that ClearResults binds before drawing.
		this.m_shaderProgram = this.m_renderingKernelService.CompareVersions(StringResolver.ResolveString(-1973134769),
			StringResolver.ResolveString(-1973134611), null);
		ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973134732));
	}



	void JbcHandlerType.ApplyResult(MarkerStyle marker)
	{
		// Start a new batch once the current one is full.
		int batchIndex = this.m_openGLPolygonRenderBatches.Count - 1;
		IVertexBatch currentBatch = this.m_openGLPolygonRenderBatches[batchIndex];
		// With 50001 items in batch 0, batch 1 is created and the marker is recorded at index 1.
		if (currentBatch.GetItemCount() > 50000)
		{
			currentBatch = new VertexBatch2();
			this.m_openGLPolygonRenderBatches.Add(currentBatch);
			batchIndex++;
		}
		// Add throws if the same marker is applied twice before removal.
		this.m_vertexGroupIndicesByPolygon.Add(marker, batchIndex);
		currentBatch.ApplyResult(marker);
	}



	void JbcHandlerType.RemoveResult(MarkerStyle marker)
	{
		// The lookup throws KeyNotFoundException if the marker was never applied or was already
		// removed.
		IVertexBatch batch = this.m_openGLPolygonRenderBatches[this.m_vertexGroupIndicesByPolygon[marker]];
		this.m_vertexGroupIndicesByPolygon.Remove(marker);
		batch.RemoveResult(marker);
	}



	void JbcHandlerType.ClearResults()
	{
		// Attributes 0, 1 and 2 read positions as two floats, colors as four normalized unsigned
		// bytes, and sizes as one float, each from offset 0 of the batch's buffers. Batches with
		// no indices are skipped.
		GlApi.UseProgram(this.m_shaderProgram);
		GlApi.EnableVertexAttribArray(0);
		GlApi.EnableVertexAttribArray(1);
		GlApi.EnableVertexAttribArray(2);
		foreach (IVertexBatch batch in this.m_openGLPolygonRenderBatches)
		{
			int indexCount = batch.GetIndexCount();
			if (indexCount > 0)
			{
				int positionVbo = batch.GetPositionBuffer();
				GlApi.BindBuffer(BufferTarget.ArrayBuffer, positionVbo);
				GlApi.VertexAttribPointer(0, 2, GlDataType.Float, false, 0, 0);
				int colorVbo = batch.GetColorBuffer();
				GlApi.BindBuffer(BufferTarget.ArrayBuffer, colorVbo);
				GlApi.VertexAttribPointer(1, 4, GlDataType.UnsignedByte, true, 0, 0);
				int sizeVbo = batch.GetSizeBuffer();
				GlApi.BindBuffer(BufferTarget.ArrayBuffer, sizeVbo);
				GlApi.VertexAttribPointer(2, 1, GlDataType.Float, false, 0, 0);
				int indexVbo = batch.GetIndexBuffer();
				GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, indexVbo);
				GlApi.DrawElements(GlPrimitiveMode.Triangles, indexCount, DrawElementsType.UnsignedInt, IntPtr.Zero);
			}
		}
		GlApi.DisableVertexAttribArray(0);
		GlApi.DisableVertexAttribArray(1);
		GlApi.DisableVertexAttribArray(2);
	}



	void JbcHandlerType.Stop()
	{
		this._ResetManagedCopy();
	}



	void JbcHandlerType.Reset()
	{
		if (this.m_openGLPolygonRenderBatchesCopy != null)
		{
			foreach (IVertexBatch batch in this.m_openGLPolygonRenderBatchesCopy)
				batch.Dispose();
			this.m_openGLPolygonRenderBatchesCopy = null;
		}
	}



	private void _ResetManagedCopy()
	{
		// ToList copies the list before Clear, so the copy keeps the old batches for Reset to
		// dispose.
		this.m_openGLPolygonRenderBatchesCopy = this.m_openGLPolygonRenderBatches.ToList();
		this.m_openGLPolygonRenderBatches.Clear();
		this.m_openGLPolygonRenderBatches.Add(new VertexBatch2());
		this.m_vertexGroupIndicesByPolygon.Clear();
	}
}
