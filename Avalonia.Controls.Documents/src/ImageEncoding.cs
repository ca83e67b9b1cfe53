// The name the DOCX writer uses for the image formats of ImageEncodeMode.
global using BoundedImageEncoding = ImageEncodeMode;
global using BoundedImageEncoder = ImageExportHelper;
