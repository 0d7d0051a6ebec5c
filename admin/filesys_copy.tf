<html>
<head>
<title>fenvozo administration - Copy</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Copy</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="filesys_copy">
<div class="error">%error_message%</div>
<input type="hidden" name="basedir" value="%basedir%">
<input type="hidden" name="nbasedir" value="%nbasedir%">
<p>%message% %nbasedir%</p>
<p><select name="value" size="8">
%list%</select> <input type="submit" name="action" value="Open"></p>
<table class="fields">
<tr><td>Overwrite</td><td><input type="checkbox" name="overwrite" value="y" %overwrite%></td></tr>
%start_option%<tr><td>Subdirectories too</td><td><input type="checkbox" name="subdirectories" value="y" %subdirectories%></td></tr>%end_option%
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
