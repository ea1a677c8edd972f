/*
 * Writes an uncompressed Windows bitmap file, either from a control's on-screen pixels or from an
 * in-memory image. Both paths size one byte buffer from the two header classes and write both
 * headers into its front. They then fill the pixel area that starts at bfOffBits and write the
 * whole buffer to the file in one call.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Dratalin.GI{
	/// <summary>
	/// Summary description for BitmapFile.
	/// </summary>
	class BitmapFile{
    protected class BITMAPFILEHEADER{
      protected const ushort fBitmapFileDesignator = 'B' + ('M' << 8);
      /// <summary>
      /// Pixel data starts right after the 14-byte file header and the 40-byte info header, because
      /// no color table is written.
      /// </summary>
      protected const uint fBitmapFileOffsetToData = 14 + 40;

      public BITMAPFILEHEADER(BITMAPINFOHEADER infoHdr){
        bfType = fBitmapFileDesignator;
        bfOffBits = fBitmapFileOffsetToData;
        bfReserved1 = 0;
        bfReserved2 = 0;
		
        // calculate padded width
        uint size = (uint)(infoHdr.biBitCount / 8);
        uint rowBytes = (uint)infoHdr.biWidth * size;
        // Each pixel row is padded to a multiple of four bytes. For a 3-pixel-wide 24-bit image,
        // rowBytes is 9, pad is (4 - 1) % 4 = 3 and paddedWidth is 12. The outer % 4 makes pad 0
        // when rowBytes is already a multiple of four.
        uint pad = (4 - rowBytes % 4) % 4;
        uint paddedWidth = rowBytes + pad;
		
        sizeOfImageData = (uint)infoHdr.biHeight * paddedWidth;
        bfSize = bfOffBits + sizeOfImageData;
      }

      public void Store(BinaryWriter bw){
        bw.Write(bfType);
        bw.Write(bfSize);
        bw.Write(bfReserved1);
        bw.Write(bfReserved2);
        bw.Write(bfOffBits);
      }
		
      /// <summary>
      /// Not part of the file layout and never written by Store; CopyImageSource uses it as its
      /// copy length.
      /// </summary>
      public uint sizeOfImageData; // total image size, in bytes. Used by screen capture
		
      public ushort bfType;
      public uint   bfSize;
      public short  bfReserved1;
      public short  bfReserved2;
      public uint   bfOffBits;
    }

    protected class BITMAPINFOHEADER{
      public BITMAPINFOHEADER(
                              short bpp,
                              int w, 
                              int h){

        biSize				 = kBitmapInfoHeaderSize;
        biWidth				 = w;
        biHeight			 = h;
        biPlanes			 = 1;
        biBitCount			 = bpp;
        biCompression  = 0;
        biSizeImage		 = 0;
        biXPelsPerMeter= 0;
        biYPelsPerMeter= 0;
        biClrUsed			 = 0;
        biClrImportant = 0;
      }

      /// <summary>
      /// When bFromDIB is set for a 16-bit image, compression becomes bit fields and three 4-byte
      /// masks follow, 52 bytes in all. That is why CopyImageSource reserves 12 + 40 bytes. File
      /// output passes false, so the file keeps 40 bytes.
      /// </summary>
      public void Store(BinaryWriter bw, bool bFromDIB){
        bw.Write(biSize);
        bw.Write(biWidth);
        bw.Write(biHeight);
        bw.Write(biPlanes);
        bw.Write(biBitCount);
        if(bFromDIB && biBitCount == 16)
          bw.Write(3); // BI_BITFIELDS
        else
          bw.Write(biCompression);
        bw.Write(biSizeImage);
        bw.Write(biXPelsPerMeter);
        bw.Write(biYPelsPerMeter);
        bw.Write(biClrUsed);
        bw.Write(biClrImportant);
        if(bFromDIB && biBitCount == 16){
          // 5-5-5 color masks
          bw.Write((uint)0x7C00);
          bw.Write((uint)0x03E0);
          bw.Write((uint)0x001F);
        }
      }

      private const uint kBitmapInfoHeaderSize = 40;

      public uint   biSize;
      public int    biWidth;
      public int    biHeight;
      public short  biPlanes;
      public short  biBitCount;
      public uint   biCompression;
      public uint   biSizeImage;
      public int    biXPelsPerMeter;
      public int    biYPelsPerMeter;
      public uint   biClrUsed;
      public uint   biClrImportant;
    }

    /// <summary>
    /// Builds a bitmap info block in memory, creates a DIB section of that format on a memory DC
    /// and blits width by height pixels from the window's top-left corner into it. It then moves
    /// sizeOfImageData bytes between the section's bits and the pixel area of bytes. Always returns
    /// true.
    /// </summary>
    protected static unsafe bool CopyImageSource(IntPtr hwnd, 
                                                 byte[] bytes, 
                                                 BITMAPFILEHEADER fileHdr,
                                                 BITMAPINFOHEADER infoHdr){
      IntPtr hdcSelf = Windows.GetDC(hwnd);
      IntPtr hMemDC = Windows.CreateCompatibleDC(hdcSelf);

      // create the DIB
      byte[] bmpInfo = new byte[12 + 40];
      
      MemoryStream ms = new MemoryStream(bmpInfo);
      BinaryWriter bw = new BinaryWriter(ms);
      infoHdr.Store(bw, true);

      try{
        fixed(byte* dibits = &(bmpInfo[0])){
          fixed(byte* imgbits = &(bytes[fileHdr.bfOffBits])){

            byte* outbits;

            IntPtr hdib = 
              Windows.CreateDIBSection(hdcSelf, dibits, 
                                             (uint)Windows.DIBColors.DIB_RGB_COLORS, 
                                             &outbits, 
                                             IntPtr.Zero, 0);

            // select into the DC
            IntPtr oldBmp = Windows.SelectObject(hMemDC, hdib);
            Windows.BitBlt(hMemDC, 0, 0, infoHdr.biWidth, infoHdr.biHeight, hdcSelf, 0, 0, Windows.SRCCOPY);

            // copy to the blank dib
            Windows.CopyMemory(imgbits, outbits, (int)fileHdr.sizeOfImageData);
            
            // cleanup
            Windows.SelectObject(hMemDC, oldBmp);
            Windows.DeleteObject(hdib);
          }
        }
      }finally{
        bw.Close();
        ms.Close();
      }
      Windows.DeleteDC(hMemDC);
      Windows.ReleaseDC(hwnd, hdcSelf);
      return true;
    }

    /// <summary>
    /// Saves width by height pixels of the control's window to fileName. The buffer is exactly
    /// bfSize bytes, so it always holds the headers plus the pixel area CopyImageSource fills. The
    /// file is created only after that copy.
    /// </summary>
    public static bool SaveToFile(Control cont, string fileName, short bpp, int width, int height){
      BinaryWriter bw = null;
      MemoryStream ms = null;
      FileStream   fs = null;    
      try{
		
        BITMAPINFOHEADER infoHdr = new BITMAPINFOHEADER(bpp, width, height);
        BITMAPFILEHEADER fileHdr = new BITMAPFILEHEADER(infoHdr);

        byte[] bytes = new byte[fileHdr.bfSize];
        
        ms = new MemoryStream(bytes);
        bw = new BinaryWriter(ms);
        fileHdr.Store(bw);
        infoHdr.Store(bw, false);

        // Setting Capture makes the control the capture window, so GetCapture returns its handle;
        // the old state is restored right after.
        bool saveCap = cont.Capture;

        cont.Capture = true;
        IntPtr theCaptWindow = Windows.GetCapture();
        cont.Capture = saveCap;

        if(!CopyImageSource(theCaptWindow, bytes, fileHdr, infoHdr))
          return false;

        fs = File.Create(fileName);
        fs.Write(bytes, 0, (int)fileHdr.bfSize);
      }finally{
        if(fs != null) fs.Close();
        if(bw != null) bw.Close();
        if(ms != null) ms.Close();
      }
      return true;
    }

    // need a really simple routine like this
    public static bool SaveToFile(System.Drawing.Image image, string fileName, short bpp){
      BinaryWriter bw = null;
      MemoryStream ms = null;
      FileStream   fs = null;    
      try{
		
        BITMAPINFOHEADER infoHdr = new BITMAPINFOHEADER(bpp, image.Width, image.Height);
        BITMAPFILEHEADER fileHdr = new BITMAPFILEHEADER(infoHdr);

        byte[] bytes = new byte[fileHdr.bfSize];
        
        ms = new MemoryStream(bytes);
        bw = new BinaryWriter(ms);
        fileHdr.Store(bw);
        infoHdr.Store(bw, false);

				
        System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)image;
				
        // Rows go bottom row first, since a bitmap with positive height stores its last row first.
        for(int irow = image.Height-1; irow >= 0; irow--){
          // always write in rows of multiples of 4

          // read every pixel in the row
          for(int pix = 0; pix < image.Width; pix++){
			
            int col = bmp.GetPixel(pix, irow).ToArgb();
            uint r = (byte)((col & 0x00FF0000) >> 16);
            uint g = (byte)((col & 0x0000FF00) >> 8);
            uint b = (byte)(col & 0x000000FF);

            // Keeps the top five bits of each channel, packed 5-5-5 with red highest. Pure red
            // gives r = 255 >> 3 = 31 and bitcol = 31 << 10 = 0x7C00.
            if(bpp == 16){
              r >>= 3;
              g >>= 3;
              b >>= 3;
              ushort bitcol = (ushort)( (r << 10) | (g << 5) | (b));

              bw.Write(bitcol);

            }else{
              bw.Write((byte)(b));
              bw.Write((byte)(g));
              bw.Write((byte)(r));
              if(bpp == 32)
                bw.Write((byte)0);
            }
          }            

          // Zero-pads the row until its length from the pixel start is a multiple of four. A
          // 3-pixel 16-bit row of 6 bytes gets 2 bytes, matching the header's padded width.
          while((ms.Position - fileHdr.bfOffBits) % 4 != 0)
            bw.Write((byte)0);
        }

        fs = File.Create(fileName);
        fs.Write(bytes, 0, (int)fileHdr.bfSize);
      }finally{
        if(fs != null) fs.Close();
        if(bw != null) bw.Close();
        if(ms != null) ms.Close();
      }
      return true;
    }

	} // end BitmapFile
}
