<%@ WebHandler Language="C#" Class="Solnozo.Administrator.PdfHandler" %>
