<%@ Page Language="C#" AutoEventWireup="true" Inherits="Solnozo.Administrator.LogOut" %>
